/*
 * Point states that IControlService.GetStatus reports along with the minutes left and the boost
 * ratio.
 */
namespace Plugin.App.Enums
{
	public enum PointStatus
	{
		Unconfigured,
		Normal,
		Stopped,
		Boosted
	}
}
