/*
 * Declares sending a collection of host orders, with a bool result.
 */
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
	public interface IOrderService
	{
		bool TrySendOrders(IReadOnlyCollection<IOrder> orders);
	}
}
