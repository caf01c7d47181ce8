// Stand-in of the iikoFront host: the state of the in-memory host, as its JSON state file holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;

namespace Resto.Front.Api.Host
{
	public sealed class HostState : ITerminalsGroup
	{
		public Guid Id { get; set; }
		public List<ProductGroup> ProductGroups { get; set; } = new List<ProductGroup>();
		public List<Order> Orders { get; set; } = new List<Order>();
		public List<DeliveryOrder> DeliveryOrders { get; set; } = new List<DeliveryOrder>();
	}

	public sealed class Product : IProduct, IOrderModifierItem
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		IProduct IOrderModifierItem.Product => this;
	}

	public sealed class ProductGroup : IProductGroup
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public List<Product> Products { get; set; } = new List<Product>();
		public IReadOnlyList<IProduct> GetChildProducts() => Products;
	}

	public class Order : IOrder
	{
		public Guid Id { get; set; }
		public int Number { get; set; }
		public int Revision { get; set; }
		public OrderStatus Status { get; set; }
		public decimal ResultSum { get; set; }
		public List<ProductItem> ProductItems { get; set; } = new List<ProductItem>();
		public List<CompoundItem> CompoundItems { get; set; } = new List<CompoundItem>();
		[JsonIgnore]
		public IReadOnlyList<IOrderRootItem> Items => ProductItems.Concat<IOrderRootItem>(CompoundItems).ToList();
	}

	public sealed class DeliveryOrder : Order, IDeliveryOrder, IOrderType
	{
		public DeliveryStatus DeliveryStatus { get; set; }
		public DateTime? ConfirmTime { get; set; }
		public string OriginName { get; set; }
		public OrderServiceTypes OrderServiceType { get; set; }
		public DateTime ExpectedDeliverTime { get; set; }
		public TimeSpan? Duration { get; set; }
		public Dictionary<string, string> ExternalData { get; set; } = new Dictionary<string, string>();
		public bool OpenElsewhere { get; set; }
		IOrderType IDeliveryOrder.OrderType => this;
	}

	public sealed class ProductItem : IOrderProductItem
	{
		public Product Product { get; set; }
		public decimal Amount { get; set; } = 1;
		public List<Product> Modifiers { get; set; } = new List<Product>();
		public DateTime? PrintTime { get; set; }
		IProduct IOrderProductItem.Product => Product;
		IReadOnlyList<IOrderModifierItem> IOrderProductItem.AssignedModifiers => Modifiers;
	}

	public sealed class CompoundItem : IOrderCompoundItem
	{
		public Component Primary { get; set; }
		public Component Secondary { get; set; }
		public List<Product> CommonModifiers { get; set; } = new List<Product>();
		public DateTime? PrintTime { get; set; }
		IOrderCompoundItemComponent IOrderCompoundItem.PrimaryComponent => Primary;
		IOrderCompoundItemComponent IOrderCompoundItem.SecondaryComponent => Secondary;
		IReadOnlyList<IOrderModifierItem> IOrderCompoundItem.CommonModifiers => CommonModifiers;
	}

	public sealed class Component : IOrderCompoundItemComponent
	{
		public Product Product { get; set; }
		public List<Product> Modifiers { get; set; } = new List<Product>();
		IProduct IOrderCompoundItemComponent.Product => Product;
		IReadOnlyList<IOrderModifierItem> IOrderCompoundItemComponent.Modifiers => Modifiers;
	}
}
