/*
 * Checks the workers that send orders and the menu to the kitchen server. Each test starts a
 * PluginRun on a HostState, calls a worker's Elapsed directly, and searches the server's printed
 * lines. Those lines carry the point's token in brackets, here point-1. Changing an order's
 * Revision is how the tests make an order count as changed. Stopping and starting the server tests
 * failure and retry.
 */
using System;
using Plugin.App.Workers;
using Resto.Front.Api.Host;
using Xunit;

namespace Plugin.App.Tests
{
	public class OrderAndMenuTests
	{
		private static readonly Product Pizza = PluginRun.Product(1, "Margherita");

		/// <summary>
		/// The first run only takes note of order 1 at revision 10, and a second run with nothing
		/// changed sends nothing. Raising the revision to 11 and adding order 2 at revision 12 gets
		/// both sent on the next run.
		/// </summary>
		[Fact]
		public void OrderWorkerSendsOrdersChangedAfterItsFirstRun()
		{
			var state = new HostState();
			state.Orders.Add(PluginRun.Order<Order>(1, 10, Pizza));
			using (var run = new PluginRun(state))
			{
				var worker = run.Resolve<OrderSendWorker>();
				worker.Elapsed();
				worker.Elapsed();
				// A lowercase "order" appears only in the server's order lines, so this shows
				// nothing was sent.
				Assert.DoesNotContain("order", run.ServerOutput.ToString());

				state.Orders[0].Revision = 11;
				state.Orders.Add(PluginRun.Order<Order>(2, 12, Pizza, Pizza));
				worker.Elapsed();

				Assert.Contains("[point-1] order 1, revision 11, New, 1 item(s)", run.ServerOutput.ToString());
				Assert.Contains("[point-1] order 2, revision 12, New, 2 item(s)", run.ServerOutput.ToString());
			}
		}

		/// <summary>
		/// The first run sees no orders at all. A later order at revision 1 must still count as new
		/// and be sent.
		/// </summary>
		[Fact]
		public void FirstOrderIsSentWhenThePluginStartedWithoutOrders()
		{
			var state = new HostState();
			using (var run = new PluginRun(state))
			{
				var worker = run.Resolve<OrderSendWorker>();
				worker.Elapsed();
				state.Orders.Add(PluginRun.Order<Order>(1, 1, Pizza));
				worker.Elapsed();

				Assert.Contains("[point-1] order 1, revision 1, New, 1 item(s)", run.ServerOutput.ToString());
			}
		}

		/// <summary>
		/// The order's 30-minute duration differs from its "Duration" external value of 40, and it
		/// is held back. It is sent only once the two match and the revision rises from 11 to 12.
		/// </summary>
		[Fact]
		public void DeliveryOrderIsHeldBackUntilItsDurationMatchesExternalData()
		{
			var state = new HostState();
			state.Orders.Add(PluginRun.Order<Order>(1, 10, Pizza));
			using (var run = new PluginRun(state))
			{
				var worker = run.Resolve<OrderSendWorker>();
				worker.Elapsed();
				var delivery = PluginRun.Order<DeliveryOrder>(2, 11, Pizza);
				delivery.Duration = TimeSpan.FromMinutes(30);
				delivery.ExternalData["Duration"] = "40";
				state.DeliveryOrders.Add(delivery);
				worker.Elapsed();
				Assert.DoesNotContain("order 2", run.ServerOutput.ToString());

				delivery.Duration = TimeSpan.FromMinutes(40);
				delivery.Revision = 12;
				worker.Elapsed();
				Assert.Contains("order 2, revision 12", run.ServerOutput.ToString());
			}
		}

		/// <summary>
		/// While the server is stopped, the send fails and the host prints the warning line. The
		/// failed revision 11 is not recorded as sent, so the run after the restart sends it.
		/// </summary>
		[Fact]
		public void FailedSendingShowsWarningAndIsRetried()
		{
			var state = new HostState();
			state.Orders.Add(PluginRun.Order<Order>(1, 10, Pizza));
			using (var run = new PluginRun(state))
			{
				var worker = run.Resolve<OrderSendWorker>();
				worker.Elapsed();
				state.Orders[0].Revision = 11;
				run.StopServer();
				worker.Elapsed();
				Assert.Contains("Warning shown (Braleria Kitchen)", run.HostOutput.ToString());

				run.StartServer();
				worker.Elapsed();
				Assert.Contains("order 1, revision 11", run.ServerOutput.ToString());
			}
		}

		/// <summary>
		/// The server's settings answer carries UpdateMenuEnabled. Category and item lines should
		/// appear exactly when it is true.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void MenuIsSentOnlyWhenServerSettingsAskForIt(bool updateMenuEnabled)
		{
			var state = new HostState();
			state.ProductGroups.Add(new ProductGroup { Id = Guid.NewGuid(), Name = "Pizza", Products = { Pizza } });
			using (var run = new PluginRun(state, updateMenuEnabled: updateMenuEnabled))
			{
				run.Resolve<NomenclatureSendWorker>().Elapsed();

				Assert.Equal(updateMenuEnabled, run.ServerOutput.ToString().Contains("[point-1] category Pizza"));
				Assert.Equal(updateMenuEnabled, run.ServerOutput.ToString().Contains("[point-1] item Margherita"));
			}
		}
	}
}
