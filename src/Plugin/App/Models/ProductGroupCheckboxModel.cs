/*
 * Holds a product group's id and name together with a selected flag.
 */
using System;

namespace Plugin.App.Models
{
	public class ProductGroupCheckboxModel
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public bool Selected { get; set; }
	}
}
