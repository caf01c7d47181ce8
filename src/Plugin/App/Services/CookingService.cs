/*
 * Prints a delivery order's not-yet-printed items through the host, using the credentials from the
 * container, and logs how many were printed.
 */
using System.Linq;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.App.Services
{
	public sealed class CookingService : ICookingService
	{
		private readonly ICredentials _credentials;
		private readonly ILogger _logger;

		public CookingService(ICredentials credentials, ILogger logger)
		{
			_credentials = credentials;
			_logger = logger;
		}

		/// <summary>
		/// Prints the order's unprinted items to the kitchen.
		/// </summary>
		public void StartOrderCooking(IDeliveryOrder order, IOperationService operationService)
		{
			// Filtering on PrintTime stops printed items from printing twice; if every item is
			// printed, an empty list is still passed.
			var items = order.Items.Where(x => x.PrintTime == null).ToList();
			operationService.PrintOrderItems(_credentials, order, items);
			_logger.Information("Заказ {OrderNumber}:{Id} переведен в готовку, позиций: {Count}", order.Number, order.Id, items.Count);
		}
	}
}
