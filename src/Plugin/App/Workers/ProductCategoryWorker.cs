/*
 * Every 30 seconds, confirms NotConfirmed delivery orders whose items all fall within the allowed
 * categories, as decided by the category finder service. It does this by setting the delivery
 * confirm time to now with the injected credentials. Orders that fail the check are left
 * unconfirmed and checked again on the next run.
 */
using System;
using System.Linq;
using Awesome.Worker.Base;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Workers
{
	[Precreation]
	public class ProductCategoryWorker : BaseWorker, IWorker
	{
		private readonly IOperationService _operationService;
		private readonly ICategoryFinderService _categoryFinderService;
		private readonly ICredentials _credentials;

		public ProductCategoryWorker(ILogger logger,
			IOperationService operationService,
			ICategoryFinderService categoryFinderService,
			ICredentials credentials) 
			: base("ProductCategoryWorker", TimeSpan.FromSeconds(30), false, logger)
		{
			_operationService = operationService;
			_categoryFinderService = categoryFinderService;
			_credentials = credentials;
			Start();
		}

		public override void Elapsed()
		{
			var deliveryOrders = _operationService.GetDeliveryOrders()
				.Where(x => x.DeliveryStatus == DeliveryStatus.NotConfirmed);

			foreach (IDeliveryOrder o in deliveryOrders)
			{
				if (_categoryFinderService.IsOrderCategoriesAllowed(o.Items))
				{
					Logger.Information("Заказ {Num}:{Id} будет подтвержден", o.Number, o.Id);
					try
					{
						_operationService.ChangeDeliveryConfirmTime(DateTime.Now, o, _credentials);
					}
					catch (EntityAlreadyInUseException)
					{
						Logger.WithoutSentry().Warning("Заказ {Num}:{Id} не удалось подтвердить т.к. он открыт", o.Number, o.Id);
					}
					catch (Exception e)
					{
						Logger.WithoutSentry().Error(e, "Заказ {Num}:{Id} не удалось подтвердить из за ошибки: {ErrorMessage}", o.Number, o.Id, e.Message);
					}
				}
			}
		}
	}
}
