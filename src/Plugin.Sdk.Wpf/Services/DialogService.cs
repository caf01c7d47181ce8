/*
 * Builds a small modal window with the title in bold, the message wrapped at 480 pixels and a
 * button that closes it.
 */
using System.Windows;
using System.Windows.Controls;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.Sdk.Wpf.Services
{
	public class DialogService : IDialogService
	{
		public void ShowNotification(string title, string message, string button)
		{
			var window = new Window { Title = title, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
			// IsDefault lets Enter press the button.
			var close = new Button { Content = button, IsDefault = true };
			close.Click += (sender, args) => window.Close();
			window.Content = new StackPanel
			{
				Margin = new Thickness(16),
				Children = { new TextBlock { Text = title, FontWeight = FontWeights.Bold }, new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 }, close }
			};
			// ShowDialog blocks the caller until the window closes, so the call has to be made on
			// a WPF UI (STA) thread.
			window.ShowDialog();
		}
	}
}
