using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
	/// <summary>
	/// The screen of a plug-in's window.
	/// </summary>
	public class AppRouterScreen : IScreen
	{
		public AppRouterScreen(Window view)
		{
			View = view;
		}

		public RoutingState Router { get; } = new RoutingState();

		public Window View { get; }
	}
}
