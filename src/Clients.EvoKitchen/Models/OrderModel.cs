/*
 * The order shape that OrderService builds from a host order and posts.
 */
using System;
using System.Collections.Generic;

namespace Clients.EvoKitchen.Models
{
	public class OrderModel
	{
		public Guid Id { get; set; }
		public int Number { get; set; }
		public int Revision { get; set; }
		public string Status { get; set; }
		public List<OrderItemModel> Items { get; set; }
		public string Origin { get; set; }
		/// <summary>
		/// Origin, ExpectedTime and Duration are null for orders that are not delivery orders.
		/// </summary>
		public DateTime? ExpectedTime { get; set; }
		/// <summary>
		/// Whole minutes, because OrderService truncates the duration when it casts to int.
		/// </summary>
		public int? Duration { get; set; }
	}

	public class OrderItemModel
	{
		public Guid ProductId { get; set; }
		public decimal Amount { get; set; }
	}
}
