using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Controls
{
	/// <summary>
	/// Covers the view while it waits for the server.
	/// </summary>
	public class WaitBorder : Border
	{
		public WaitBorder()
		{
			Visibility = Visibility.Collapsed;
			Background = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255));
			Child = new TextBlock { Text = "Подождите...", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
		}
	}
}
