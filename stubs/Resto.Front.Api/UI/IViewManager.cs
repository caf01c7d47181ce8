// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
namespace Resto.Front.Api.UI
{
	public interface IViewManager
	{
	}
}
