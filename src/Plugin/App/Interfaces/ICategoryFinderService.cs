/*
 * Decides from an order's root items whether its categories are allowed.
 */
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
	public interface ICategoryFinderService
	{
		bool IsOrderCategoriesAllowed(IEnumerable<IOrderRootItem> items);
	}
}
