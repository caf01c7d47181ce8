/*
 * Flat category and item shapes that NomenclatureService posts; an item links to its category
 * through CategoryId.
 */
using System;

namespace Clients.EvoKitchen.Models
{
	public class CategoryModel
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
	}

	public class ItemModel
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public Guid CategoryId { get; set; }
	}
}
