// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
namespace Resto.Front.Api.Data.Common
{
	// The plug-in imports this namespace; it uses nothing from it.
	internal static class Common
	{
	}
}
