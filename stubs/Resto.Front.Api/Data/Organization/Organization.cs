// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
using System;

namespace Resto.Front.Api.Data.Organization
{
	public enum OrderServiceTypes { Common, DeliveryCourier, DeliveryPickUp }

	public interface ITerminalsGroup
	{
		Guid Id { get; }
	}
}
