/*
 * Compares an order's duration with the minutes stored in its external data under the Duration
 * key.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.Helpers
{
	public static class OrderDurationHelper
	{
		/// <summary>
		/// The key of the order's external data that holds its duration in minutes.
		/// </summary>
		public const string DurationKey = "Duration";

		public static bool IsActualDurationCorrect(IDeliveryOrder order, IOperationService operationService, ILogger logger)
		{
			var externalDuration = operationService.GetOrderExternalData(order, DurationKey);
			// No stored value counts as correct. Otherwise the durations must match exactly: a
			// stored "45" matches only 45 minutes, and a null Duration never matches. A
			// non-numeric value makes int.Parse throw.
			if (string.IsNullOrEmpty(externalDuration) || order.Duration == TimeSpan.FromMinutes(int.Parse(externalDuration)))
			{
				return true;
			}

			logger.Information("Заказ {Num}:{Id}: duration {Duration} не совпадает с {ExternalDuration} мин. из externalData",
				order.Number, order.Id, order.Duration, externalDuration);
			return false;
		}
	}
}
