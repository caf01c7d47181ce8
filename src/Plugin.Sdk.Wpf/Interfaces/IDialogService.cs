/*
 * Shows a notification with a title, a message and one closing button.
 */
namespace Plugin.Sdk.Wpf.Interfaces
{
	public interface IDialogService
	{
		void ShowNotification(string title, string message, string button);
	}
}
