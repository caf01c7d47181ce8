// Stand-in of the iikoFront host: a plain in-memory host loaded from a JSON state file. Each change it makes
// raises the order's revision and prints one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
	public sealed class InMemoryOperationService : IOperationService, ICredentials, IViewManager
	{
		private readonly object _lock = new object();
		private readonly TextWriter _output;

		public InMemoryOperationService(HostState state, TextWriter output = null)
		{
			State = state;
			_output = output ?? Console.Out;
		}

		public HostState State { get; }
		public Dictionary<string, Action<IViewManager>> PluginsMenu { get; } = new Dictionary<string, Action<IViewManager>>();

		public static InMemoryOperationService Load(string path)
		{
			var host = new InMemoryOperationService(JsonConvert.DeserializeObject<HostState>(File.ReadAllText(path)));
			host.Print($"Terminals group {host.State.Id}");
			foreach (var group in host.State.ProductGroups)
				host.Print($"Product group {group.Name}: {string.Join(", ", group.Products.Select(x => x.Name))}");
			foreach (var order in host.State.Orders)
				host.Print($"Order {order.Number}, revision {order.Revision}, {order.Status}");
			foreach (var order in host.State.DeliveryOrders)
				host.Print($"Delivery order {order.Number}, revision {order.Revision}, {order.DeliveryStatus}, {order.OrderServiceType} from {order.OriginName}, expected at {order.ExpectedDeliverTime:g}");
			return host;
		}

		/// <summary>
		/// Both flags are ignored here, so every order and delivery order in the state comes back,
		/// closed and deleted ones too, unlike iikoFront, which leaves those out unless the flags
		/// ask for them.
		/// </summary>
		public IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeClosed = false)
		{
			lock (_lock)
				return State.Orders.Concat<IOrder>(State.DeliveryOrders).ToList();
		}

		public IReadOnlyList<IDeliveryOrder> GetDeliveryOrders()
		{
			lock (_lock)
				return State.DeliveryOrders.ToList();
		}

		public IReadOnlyList<IProductGroup> GetProductGroups() => State.ProductGroups;

		public IProductGroup TryGetProductGroupById(Guid id) => State.ProductGroups.FirstOrDefault(x => x.Id == id);

		public ITerminalsGroup GetHostTerminalsGroup() => State;

		public ICredentials GetCredentials() => this;

		public string GetOrderExternalData(IOrder order, string key)
		{
			return State.DeliveryOrders.FirstOrDefault(x => x.Id == order.Id)?.ExternalData.TryGetValue(key, out var value) == true ? value : null;
		}

		public void ConfirmDelivery(IDeliveryOrder order, DateTime confirmTime, ICredentials credentials)
		{
			lock (_lock)
			{
				var delivery = State.DeliveryOrders.First(x => x.Id == order.Id);
				if (delivery.OpenElsewhere)
					throw new EntityAlreadyInUseException($"Order {delivery.Number} is open on another terminal");
				delivery.DeliveryStatus = DeliveryStatus.New;
				delivery.ConfirmTime = confirmTime;
				Changed(delivery, $"confirmed at {confirmTime:T}");
			}
		}

		/// <summary>
		/// Nothing reaches a printer here: each product or compound item only gets the current time
		/// as its print time, unlike iikoFront, which sends the items to the kitchen.
		/// </summary>
		public void PrintOrderItems(ICredentials credentials, IOrder order, IReadOnlyList<IOrderRootItem> items)
		{
			lock (_lock)
			{
				var now = DateTime.Now;
				foreach (var item in items)
				{
					if (item is ProductItem productItem) productItem.PrintTime = now;
					if (item is CompoundItem compoundItem) compoundItem.PrintTime = now;
				}
				Changed((Order)GetOrders().First(x => x.Id == order.Id), $"{items.Count} item(s) printed to the kitchen");
			}
		}

		/// <summary>
		/// Nothing appears on screen and the timeout is ignored; only one output line is written,
		/// unlike iikoFront, which shows the warning on the terminal.
		/// </summary>
		public void AddWarningMessage(string message, string title, TimeSpan timeout) => Print($"Warning shown ({title}): {message}");

		public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback)
		{
			PluginsMenu[caption] = callback;
			Print($"Plug-ins menu: {caption}");
			return new MenuButton(() => PluginsMenu.Remove(caption));
		}

		private sealed class MenuButton : IDisposable
		{
			private readonly Action _remove;
			public MenuButton(Action remove) => _remove = remove;
			public void Dispose() => _remove();
		}

		private void Changed(Order order, string what)
		{
			order.Revision = GetOrders().Max(x => x.Revision) + 1;
			Print($"Order {order.Number} {what}, revision {order.Revision}");
		}

		private void Print(string line)
		{
			lock (_output)
				_output.WriteLine(line);
		}
	}
}
