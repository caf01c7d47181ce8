/*
 * Checks the cooking and delivery-confirming workers against the in-memory host. Each test builds
 * a HostState of delivery orders, runs a worker's Elapsed once through PluginRun, and reads the
 * result from the orders' print times, their delivery statuses or the host's printed lines.
 * Expected delivery times are set relative to DateTime.Now, so whether an order is due depends
 * only on how many minutes away that time is and on the duration it is compared with. The Product
 * instances are shared, so one object can sit in several orders and product groups at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.EvoKitchen.Models;
using Plugin.App.Workers;
using Plugin.Sdk.Services;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Host;
using Xunit;

namespace Plugin.App.Tests
{
	public class CookingAndConfirmTests
	{
		/// <summary>
		/// These are shared by every test. In OrdersWithinAllowedGroupsAreConfirmed the first three
		/// form the Pizza group and Cola forms Drinks.
		/// </summary>
		private static readonly Product Margherita = PluginRun.Product(1, "Margherita");
		private static readonly Product Pepperoni = PluginRun.Product(2, "Pepperoni");
		private static readonly Product Cheese = PluginRun.Product(3, "Cheese");
		private static readonly Product Cola = PluginRun.Product(4, "Cola");

		/// <summary>
		/// The number is passed twice, so the revision equals the number. With no products the
		/// order gets one Margherita. For example, Delivery(1, "site", DeliveryPickUp, 20, 30) is
		/// expected 20 minutes from now and takes 30 minutes.
		/// </summary>
		private static DeliveryOrder Delivery(int number, string origin, OrderServiceTypes type, int dueInMinutes, int durationMinutes, params Product[] products)
		{
			var order = PluginRun.Order<DeliveryOrder>(number, number, products.Length == 0 ? new[] { Margherita } : products);
			order.OriginName = origin;
			order.OrderServiceType = type;
			order.ExpectedDeliverTime = DateTime.Now.AddMinutes(dueInMinutes);
			order.Duration = TimeSpan.FromMinutes(durationMinutes);
			return order;
		}

		/// <summary>
		/// After one CookingWorker run, this returns the numbers of orders whose product items all
		/// have a print time. Compound items are not checked. ToList evaluates the query before the
		/// run is disposed.
		/// </summary>
		private static IEnumerable<int> Cooked(EvoKitchenConfig config, params DeliveryOrder[] orders)
		{
			var state = new HostState();
			state.DeliveryOrders.AddRange(orders);
			using (var run = new PluginRun(state, config))
			{
				run.Resolve<CookingWorker>().Elapsed();
				return orders.Where(x => x.ProductItems.All(item => item.PrintTime != null)).Select(x => x.Number).ToList();
			}
		}

		/// <summary>
		/// Only order 1 is expected. Order 2's source, "phone", is not configured. Order 3 is
		/// expected in 40 minutes with a 30-minute duration, so its start still lies 10 minutes
		/// ahead. Order 1 (20 and 30) is 10 minutes overdue.
		/// </summary>
		[Fact]
		public void DueOrdersOfConfiguredSourcesGoToCooking()
		{
			var config = new EvoKitchenConfig { SourcesForCooking = { "site" } };
			Assert.Equal(new[] { 1 }, Cooked(config,
				Delivery(1, "site", OrderServiceTypes.DeliveryPickUp, 20, 30),
				Delivery(2, "phone", OrderServiceTypes.DeliveryPickUp, 20, 30),
				Delivery(3, "site", OrderServiceTypes.DeliveryPickUp, 40, 30)));
		}

		/// <summary>
		/// The local 30-minute duration stands in for each courier order's own duration. Order 1
		/// (due in 20, own duration 10) would start 10 minutes ahead by its own figure but is
		/// cooked, because 20 − 30 = −10. Order 2 (due in 40, own 60) would be overdue by its own
		/// figure but is not cooked, because 40 − 30 = +10.
		/// </summary>
		[Fact]
		public void LocalDurationDecidesWhenCourierOrdersAreDue()
		{
			var config = new EvoKitchenConfig { SourcesForCooking = { "site" }, LocalDurationEnabled = true, LocalDuration = 30 };
			Assert.Equal(new[] { 1 }, Cooked(config,
				Delivery(1, "site", OrderServiceTypes.DeliveryCourier, 20, 10),
				Delivery(2, "site", OrderServiceTypes.DeliveryCourier, 40, 60)));
		}

		/// <summary>
		/// The other tests leave this flag unset and still expect cooking. So setting it false is
		/// the only thing that keeps this order, due like order 1 above, from being cooked.
		/// </summary>
		[Fact]
		public void NothingIsCookedWhenAutomaticCookingIsOff()
		{
			var config = new EvoKitchenConfig { SourcesForCooking = { "site" }, AutomaticCookingEnabled = false };
			Assert.Empty(Cooked(config, Delivery(1, "site", OrderServiceTypes.DeliveryPickUp, 20, 30)));
		}

		/// <summary>
		/// Confirmation is expected only when every product of the order lies in an allowed group.
		/// A failure on one order must not stop the rest, and a newly saved configuration must take
		/// effect on the worker's next run.
		/// </summary>
		[Fact]
		public void OrdersWithinAllowedGroupsAreConfirmed()
		{
			var state = new HostState();
			var pizza = new ProductGroup { Id = Guid.NewGuid(), Name = "Pizza", Products = { Margherita, Pepperoni, Cheese } };
			var drinks = new ProductGroup { Id = Guid.NewGuid(), Name = "Drinks", Products = { Cola } };
			state.ProductGroups.AddRange(new[] { pizza, drinks });
			var allowed = Delivery(1, "site", OrderServiceTypes.DeliveryCourier, 60, 0, Margherita);
			// The modifiers and both compound components also use Pizza products. Every product
			// the worker might inspect therefore stays within the allowed group.
			allowed.ProductItems[0].Modifiers.Add(Cheese);
			allowed.CompoundItems.Add(new CompoundItem
			{
				Primary = new Component { Product = Margherita, Modifiers = { Cheese } },
				Secondary = new Component { Product = Pepperoni },
				CommonModifiers = { Cheese }
			});
			var withDrink = Delivery(2, "site", OrderServiceTypes.DeliveryCourier, 60, 0, Margherita, Cola);
			var openElsewhere = Delivery(3, "site", OrderServiceTypes.DeliveryCourier, 60, 0, Pepperoni);
			// This makes the in-memory host's ConfirmDelivery throw EntityAlreadyInUseException
			// for order 3.
			openElsewhere.OpenElsewhere = true;
			var afterOpen = Delivery(4, "site", OrderServiceTypes.DeliveryCourier, 60, 0, Pepperoni);
			state.DeliveryOrders.AddRange(new[] { allowed, withDrink, openElsewhere, afterOpen });

			using (var run = new PluginRun(state, new EvoKitchenConfig { AllowedCategories = { pizza.Id } }))
			{
				run.Resolve<ProductCategoryWorker>().Elapsed();
				// Order 2 holds Cola, which lies outside Pizza. Order 4 comes after the failing
				// order 3 and is still confirmed.
				Assert.Equal(new[] { 1, 4 }, state.DeliveryOrders.Where(x => x.DeliveryStatus == DeliveryStatus.New).Select(x => x.Number));
				// Order 4's line is written by the host's Changed method when ConfirmDelivery
				// succeeds.
				Assert.Contains("Order 4 confirmed", run.HostOutput.ToString());

				run.Resolve<BaseConfigurationService<EvoKitchenConfig>>().Save(new EvoKitchenConfig { AllowedCategories = { drinks.Id } });
				var drink = Delivery(5, "site", OrderServiceTypes.DeliveryCourier, 60, 0, Cola);
				state.DeliveryOrders.Add(drink);
				run.Resolve<ProductCategoryWorker>().Elapsed();
				Assert.Equal(DeliveryStatus.New, drink.DeliveryStatus);
				// Under the new configuration, order 2's Margherita lies outside Drinks. So it
				// stays unconfirmed under both configurations.
				Assert.Equal(DeliveryStatus.NotConfirmed, withDrink.DeliveryStatus);
			}
		}
	}
}
