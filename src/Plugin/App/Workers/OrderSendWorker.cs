/*
 * Each minute, sends the orders changed since the last successful send, tracked by the highest
 * order revision sent. The first run only records the current highest revision as a baseline and
 * sends nothing, so orders at or below it are sent only if they change again. Delivery orders
 * whose duration OrderDurationHelper does not yet accept are held back and retried on later runs.
 * A failed send keeps the old revision, so the same orders are picked up next time, and shows an
 * on-screen warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Awesome.Worker.Base;
using DynamicData;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Workers
{
    [Precreation]
    public class OrderSendWorker : BaseWorker, IWorker
    {
        private readonly IOperationService _operationService;
        /// <summary>
        /// -1 means no baseline yet. GetLatestRevision also returns -1 after an unexpected error,
        /// so the baseline is retried on the next run.
        /// </summary>
        private int _revision;
        /// <summary>
        /// Holds delivery orders held back because their duration was not yet correct. It is
        /// emptied into the send list at the start of each run and refilled by the check below.
        /// </summary>
        private readonly List<IOrder> _stackedOrders;

        public OrderSendWorker(ILogger logger, IOperationService operationService) : base("OrderSendWorker",
            TimeSpan.FromMinutes(1), false, logger)
        {
            _operationService = operationService;
            _stackedOrders = new List<IOrder>();
            _revision = -1;
			Start();
        }

        public override void Elapsed()
        {
            //get the last revision
            if (_revision == -1)
            {
                _revision = GetLatestRevision();
                return;
            }

            //get the list of revision higher than current
            var orders = GetLatestOrders();

            //add stacked orders
            AddStackedOrders(ref orders);

            if (!orders.Any())
                return;

            // Held-back orders are checked together with new ones, so an order stays held back
            // until its duration is accepted.
            foreach (var order in orders)
            {
                if (order is IDeliveryOrder deliveryOrder &&
                    !OrderDurationHelper.IsActualDurationCorrect(deliveryOrder, _operationService, Logger))
                {
                    _stackedOrders.Add(deliveryOrder);
                }
            }

            if (_stackedOrders.Any())
            {
                Logger.Information("[{WorkerName}] Заказы {Orders} не были отправлены, т.к. для них еще не было установлено корректное duration из externalData заказа.",
                    nameof(OrderSendWorker), _stackedOrders.Select(x => $"{x.Number}:{x.Id}"));
                
                // RemoveMany takes the held-back orders out of this run's list; they remain in
                // _stackedOrders for the next run.
                orders.RemoveMany(_stackedOrders);
                if (!orders.Any())
                    return;
            }
            
            var orderService = PluginContext.Container.Resolve<IOrderService>();
            if (orderService.TrySendOrders(orders))
            {
                //get the largest revision
                _revision = GetLatestRevision(orders);
                Logger.Information("[{WorkerName}] Last revision updated to: {Revision}", nameof(OrderSendWorker),
                    _revision);
            }
            else
            {
                _operationService.AddWarningMessage("Не удалось отправить данные на Kitchen Performance Table, проверьте подключение к интернету.", "Braleria Kitchen",
                    TimeSpan.FromSeconds(5));
                Logger.Information("[{WorkerName}] Unable to send orders. Last revision is: {Revision}", nameof(OrderSendWorker), _revision);
            }
        }

        private List<IOrder> GetLatestOrders()
        {
            try
            {
                var orders = new List<IOrder>();
                // Only orders with a revision above the baseline are taken. Errors while reading
                // are logged and treated as no new orders.
                orders.AddRange(_operationService.GetOrders(false, false).Where(x => x.Revision > _revision)
                    .ToList());
                if (orders.Count < 1)
                {
                    Logger.Information("[{WorkerName}] Orders with a revision higher than {Revision} were not found",
                        nameof(OrderSendWorker), this._revision);
                    return new List<IOrder>();
                }
                Logger.Information("[{WorkerName}] Get list to send {Count} orders. Order numbers: {OrderNumbers}",
                    nameof(OrderSendWorker), orders.Count(), orders.Select(o => o.Number).ToList());
                return orders;
            }
            catch (ArgumentNullException)
            {
                Logger.Information("[{WorkerName}]The list of orders was not updated with new orders", nameof(OrderSendWorker));
                return new List<IOrder>();
            }
            catch (Exception e)
            {
                Logger.Error(e, "[{WorkerName}] An unexpected error occurred while looking up orders: {ExMessage}", nameof(OrderSendWorker),
                    e.Message);
                return new List<IOrder>();
            }
        }

        private void AddStackedOrders(ref List<IOrder> orders)
        {
            // A held-back order that also appears among the new orders is dropped from the stack,
            // so only the freshly read copy is sent. The remaining held-back orders are appended
            // and the stack is cleared.
            if (_stackedOrders.Any())
            {
                foreach (var order in orders)
                {
                    if (_stackedOrders.Any(x => x.Id == order.Id))
                    {
                        _stackedOrders.Remove(_stackedOrders.FirstOrDefault(x => x.Id == order.Id));
                    }
                }
                
                if (_stackedOrders.Any())
                {
                    orders.AddRange(_stackedOrders);
                    _stackedOrders.Clear();
                }
            }
        }

        /// <summary>
        /// With no list, returns the highest revision of all current orders. Max throws
        /// InvalidOperationException on an empty sequence, and that case returns 0, so the next run
        /// sends every order with a positive revision. With a list, returns that list's highest
        /// revision; Elapsed only passes a non-empty list.
        /// </summary>
        private int GetLatestRevision(List<IOrder> orders = null)
        {
            //If there is no such list then we look for a value.
            if (orders == null)
            {
                var revision = 0;
                try
                {
                    revision = _operationService.GetOrders(false, false).Max(x => x.Revision);
                    Logger.Information("[{WorkerName}] Last revision is {revision}", nameof(OrderSendWorker), revision);
                    return revision;
                }
                catch (InvalidOperationException)
                {
                    Logger.Information("[{WorkerName}] Failed to get the latest revision because the list of orders is unavailable.",
                        nameof(OrderSendWorker));
                }
                catch (Exception e)
                {
                    Logger.Error(e, "[{WorkerName}] While getting the latest revision, an unexpected error occurred.: {ErrorMessage}",
                        nameof(OrderSendWorker), e.Message);
                    revision = -1;
                }

                return revision;
            }
            
            //the boundary value for sending the next time
            return orders.Max(x => x.Revision);
        }
    }
}
