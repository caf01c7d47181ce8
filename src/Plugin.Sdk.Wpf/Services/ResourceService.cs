using System.Windows;
using System.Windows.Controls;

namespace Plugin.Sdk.Wpf.Services
{
	public class ResourceService
	{
		/// <summary>
		/// Merges the plug-in's theme into the resources of a view.
		/// </summary>
		public void SetTheme(ResourceDictionary resources)
		{
			var theme = new ResourceDictionary();
			foreach (var type in new[] { typeof(Button), typeof(CheckBox), typeof(TextBox), typeof(TextBlock) })
			{
				theme[type] = new Style(type)
				{
					Setters = { new Setter(FrameworkElement.MarginProperty, new Thickness(4)), new Setter(TextBlock.FontSizeProperty, 16.0) }
				};
			}
			resources.MergedDictionaries.Add(theme);
		}
	}
}
