// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
	public interface IOperationService
	{
		IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeClosed = false);
		IReadOnlyList<IDeliveryOrder> GetDeliveryOrders();
		IReadOnlyList<IProductGroup> GetProductGroups();
		IProductGroup TryGetProductGroupById(Guid id);
		ITerminalsGroup GetHostTerminalsGroup();
		ICredentials GetCredentials();
		string GetOrderExternalData(IOrder order, string key);
		void ConfirmDelivery(IDeliveryOrder order, DateTime confirmTime, ICredentials credentials);
		void PrintOrderItems(ICredentials credentials, IOrder order, IReadOnlyList<IOrderRootItem> items);
		void AddWarningMessage(string message, string title, TimeSpan timeout);
		IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);
	}

	public interface IFrontPlugin : IDisposable
	{
	}
}
