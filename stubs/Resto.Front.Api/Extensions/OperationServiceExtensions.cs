// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
using System;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api.Extensions
{
	public static class OperationServiceExtensions
	{
		public static void ChangeDeliveryConfirmTime(this IOperationService operationService, DateTime confirmTime,
			IDeliveryOrder order, ICredentials credentials)
		{
			operationService.ConfirmDelivery(order, confirmTime, credentials);
		}
	}
}
