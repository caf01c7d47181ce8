using System;
using System.Collections.Generic;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Services
{
	public sealed class OrderService : IOrderService
	{
		public bool TrySendOrders(IReadOnlyCollection<IOrder> orders) => throw new NotImplementedException();
	}
}
