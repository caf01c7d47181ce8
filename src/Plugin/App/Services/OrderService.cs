/*
 * Converts host orders to OrderModel and posts them in one request, with a log label that lists
 * the order numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.Services
{
	public sealed class OrderService : IOrderService
	{
		private readonly IOrderClient _orderClient;
		private readonly ILogger _logger;

		public OrderService(IOrderClient orderClient, ILogger logger)
		{
			_orderClient = orderClient;
			_logger = logger;
		}

		public bool TrySendOrders(IReadOnlyCollection<IOrder> orders)
		{
			// The mapping runs inside the lambda, so an exception from it is caught and logged as
			// a failed send; with orders 12 and 15 the label reads "Orders 12, 15".
			return ResponseHelper.TrySend($"Orders {string.Join(", ", orders.Select(x => x.Number))}",
				() => _orderClient.SendOrders(orders.Select(ToModel).ToList()), _logger);
		}

		private static OrderModel ToModel(IOrder order)
		{
			var deliveryOrder = order as IDeliveryOrder;
			// Only product items are sent, and other root item kinds are dropped. TotalMinutes is
			// truncated by the cast: 90.5 minutes becomes 90.
			return new OrderModel
			{
				Id = order.Id,
				Number = order.Number,
				Revision = order.Revision,
				Status = order.Status.ToString(),
				Items = order.Items.OfType<IOrderProductItem>()
					.Select(x => new OrderItemModel { ProductId = x.Product.Id, Amount = x.Amount })
					.ToList(),
				Origin = deliveryOrder?.OriginName,
				ExpectedTime = deliveryOrder?.ExpectedDeliverTime,
				Duration = (int?)deliveryOrder?.Duration?.TotalMinutes
			};
		}
	}
}
