// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
namespace Resto.Front.Api.Data.Brd
{
	public enum DeliveryStatus { NotConfirmed, New, OnTheWay, Delivered, Closed, Cancelled }
}
