/*
 * Adds an EvoKitchen button to the host's plug-ins menu. Pressing it opens the configurator window
 * modally on a new STA thread, and the calling thread is blocked until the window closes. The view
 * model comes from the plug-in's container, with the window's screen, the host's view manager and
 * a new dialog service passed as parameters. Disposing the launcher removes the button.
 */
using System;
using System.Threading;
using System.Windows;
using Autofac;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Splat;

namespace Plugin.App.Wpf
{
	/// <summary>
	/// Adds the configurator to the host's plug-ins menu and opens it.
	/// </summary>
	[Precreation]
	public sealed class EvoKitchenConfiguratorLauncher : IDisposable
	{
		private readonly IDisposable _menuButton;

		public EvoKitchenConfiguratorLauncher(IOperationService operationService)
		{
			_menuButton = operationService.AddButtonToPluginsMenu("EvoKitchen", Open);
		}

		private static void Open(IViewManager viewManager)
		{
			var thread = new Thread(() =>
			{
				// Registers a ResourceService in Splat's locator on the first open; later opens
				// find it and reuse it.
				if (Locator.Current.GetService<ResourceService>() == null)
				{
					Locator.CurrentMutable.RegisterConstant(new ResourceService());
				}

				var window = new Window { Title = "EvoKitchen", SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
				// Needs PluginContext.Container, which EvoKitchenPlugin sets before it creates the
				// [Precreation] classes.
				var viewModel = PluginContext.Container.Resolve<EvoKitchenConfiguratorViewModel>(
					new TypedParameter(typeof(IScreen), new AppRouterScreen(window)),
					new TypedParameter(typeof(IViewManager), viewManager),
					new TypedParameter(typeof(IDialogService), new DialogService()));
				window.Content = new EvoKitchenConfiguratorView { ViewModel = viewModel };
				window.ShowDialog();
			});
			// WPF windows need an STA thread; Join makes Open return only after the dialog is
			// closed.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}

		public void Dispose()
		{
			_menuButton.Dispose();
		}
	}
}
