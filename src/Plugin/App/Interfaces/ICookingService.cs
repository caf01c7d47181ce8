/*
 * Declares starting one delivery order's cooking through the given host operation service.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
	public interface ICookingService
	{
		void StartOrderCooking(IDeliveryOrder order, IOperationService operationService);
	}
}
