/*
 * Every 15 seconds, starts cooking through the cooking service for delivery orders that come from
 * a configured source and whose start time has arrived. Nothing happens when SourcesForCooking is
 * empty or AutomaticCookingEnabled is false, and a missing flag counts as enabled. A failure on
 * one order is logged and the rest are still processed.
 */
using System;
using System.Linq;
using Autofac;
using Awesome.Worker.Base;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Workers
{
	[Precreation]
	public class CookingWorker : BaseWorker, IWorker
	{
		private readonly IOperationService _operationService;
		private readonly ICookingService _cookingService;
		private readonly BaseConfigurationService<EvoKitchenConfig> _configurationService;

		public CookingWorker(ILogger logger,
			IOperationService operationService,
			ICookingService cookingService,
			BaseConfigurationService<EvoKitchenConfig> configurationService) 
			: base("CookingWorker", TimeSpan.FromSeconds(15), false, logger)
		{
			_operationService = operationService;
			_cookingService = cookingService;
			_configurationService = configurationService;
			Start();
		}

		public override void Elapsed()
		{
			var config = _configurationService.Get();
			if (config.SourcesForCooking == null || !config.SourcesForCooking.Any())
			{
				return;
			}

			if (config.AutomaticCookingEnabled ?? true)
			{
				// Candidates must have a positive sum, not yet be delivered, have at least one
				// unprinted item and have an OriginName matching a source regardless of case.
				// Orders that are not courier deliveries must also be past ExpectedDeliverTime
				// minus Duration. A null Duration subtracts nothing, because ?? applies to the
				// whole product.
				var ordersToCook = _operationService.GetDeliveryOrders()
					.Where(item => item.ResultSum > 0 && item.DeliveryStatus < DeliveryStatus.Delivered)
					.Where(item => item.Items.Any(x => x.PrintTime == null))
					.Where(item => config.SourcesForCooking.Any(source => source.Equals(item.OriginName, StringComparison.OrdinalIgnoreCase)))
					.Where(item => item.OrderType.OrderServiceType == OrderServiceTypes.DeliveryCourier || item.ExpectedDeliverTime.AddSeconds(-1 * item.Duration?.TotalSeconds ?? 0) < DateTime.Now);
				
				// Courier deliveries get their start-time test here. With LocalDurationEnabled,
				// the configured LocalDuration in minutes is used: delivery at 12:00 with
				// LocalDuration 20 becomes eligible after 11:40. Otherwise the order's own
				// Duration is used.
				if (config.LocalDurationEnabled)
				{
					ordersToCook = ordersToCook.Where(item =>
						item.OrderType.OrderServiceType != OrderServiceTypes.DeliveryCourier ||
						item.ExpectedDeliverTime.AddMinutes(-1 * config.LocalDuration) < DateTime.Now);
				}
				else
				{
					ordersToCook = ordersToCook.Where(item =>
						item.OrderType.OrderServiceType != OrderServiceTypes.DeliveryCourier ||
						item.ExpectedDeliverTime.AddSeconds(-1 * item.Duration?.TotalSeconds ?? 0) < DateTime.Now);
				}

				// ordersToCook is a deferred query, so Count, the logged Select and the loop each
				// re-run the filters and read DateTime.Now again.
				if (ordersToCook.Count() > 1)
				{
					Logger.Information("[{WorkerName}] Список заказов для перевода в готовку: {@OrderNumber}", nameof(CookingWorker), ordersToCook.Select(x => x.Number));
				}
				foreach (var order in ordersToCook)
				{
					try
					{
						Logger.Information("[{WorkerName}] Начало перевода заказа {OrderNumber} в готовку", nameof(CookingWorker), order.Number);
						_cookingService.StartOrderCooking(order, _operationService);
					}
					catch (Exception e)
					{
						Logger.Error(e, e.Message);
					}
				}
			}
		}
	}
}
