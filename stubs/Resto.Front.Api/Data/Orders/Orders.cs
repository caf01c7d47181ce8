// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;

namespace Resto.Front.Api.Data.Orders
{
	public enum OrderStatus { New, Bill, Closed, Deleted }

	public interface IOrder
	{
		Guid Id { get; }
		int Number { get; }
		int Revision { get; }
		OrderStatus Status { get; }
		decimal ResultSum { get; }
		IReadOnlyList<IOrderRootItem> Items { get; }
	}

	public interface IDeliveryOrder : IOrder
	{
		DeliveryStatus DeliveryStatus { get; }
		string OriginName { get; }
		IOrderType OrderType { get; }
		DateTime ExpectedDeliverTime { get; }
		TimeSpan? Duration { get; }
	}

	public interface IOrderType
	{
		OrderServiceTypes OrderServiceType { get; }
	}

	public interface IOrderRootItem
	{
		DateTime? PrintTime { get; }
	}

	public interface IOrderProductItem : IOrderRootItem
	{
		IProduct Product { get; }
		decimal Amount { get; }
		IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
	}

	public interface IOrderCompoundItem : IOrderRootItem
	{
		IOrderCompoundItemComponent PrimaryComponent { get; }
		IOrderCompoundItemComponent SecondaryComponent { get; }
		IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
	}

	public interface IOrderCompoundItemComponent
	{
		IProduct Product { get; }
		IReadOnlyList<IOrderModifierItem> Modifiers { get; }
	}

	public interface IOrderServiceItem : IOrderRootItem
	{
		IProduct Service { get; }
	}

	public interface IOrderModifierItem
	{
		IProduct Product { get; }
	}
}
