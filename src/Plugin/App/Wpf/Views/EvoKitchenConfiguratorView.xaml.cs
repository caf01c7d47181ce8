/*
 * Code-behind for a ReactiveUI user control that edits the kitchen configuration held by
 * EvoKitchenConfiguratorViewModel. The constructor loads the XAML, applies the theme from
 * ResourceService when one is registered, and has WhenActivated call BindControls, which ties the
 * server, stop, boost, automatic-cooking, local-duration and product-group controls to view-model
 * properties and commands. Every binding is added to the activation's CompositeDisposable, so it
 * lives only while the view is active. When the control loads, it fires the view model's load
 * command.
 */
namespace Plugin.App.Wpf.Views
{
    using Plugin.App.Wpf.ViewModels;
    using Plugin.Sdk.Wpf;
    using Plugin.Sdk.Wpf.Controls;
    using Plugin.Sdk.Wpf.Converters;
    using Plugin.Sdk.Wpf.Services;
    using ReactiveUI;
    using Splat;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Resources;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Unit = System.Reactive.Unit;

    /// <summary>
    /// Логика взаимодействия для EvoKitchenConfiguratorView.xaml
    /// </summary>
    public partial class EvoKitchenConfiguratorView : UserControl, IViewFor<EvoKitchenConfiguratorViewModel>
    {
        /// <summary>
        /// Dependency property behind ViewModel; it is registered without metadata, so its value is
        /// null until something assigns a view model.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(EvoKitchenConfiguratorViewModel), typeof(EvoKitchenConfiguratorView));

        /// <summary>
        /// Инициализирует новый экземпляр класса EvoKitchenConfiguratorView.
        /// </summary>
        public EvoKitchenConfiguratorView()
        {
            this.InitializeComponent();

            // BindControls runs on each activation; the disposable it receives is disposed on
            // deactivation, which removes every binding made there.
            this.WhenActivated(BindControls);

            // Both Locator.Current and the service lookup are null-checked, so without a
            // registered ResourceService the control just keeps its own resources unthemed.
            Locator.Current?.GetService<ResourceService>()?.SetTheme(this.Resources);
        }

        /// <summary>
        /// Ссылка на View модель
        /// </summary>
        public EvoKitchenConfiguratorViewModel ViewModel
        {
            get => (EvoKitchenConfiguratorViewModel)this.GetValue(ViewModelProperty);
            set => this.SetValue(ViewModelProperty, value);
        }

        /// <summary>
        /// Explicit IViewFor member used by ReactiveUI; the setter casts, so an object of another
        /// type throws InvalidCastException, while null passes through.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => this.ViewModel;
            set => this.ViewModel = (EvoKitchenConfiguratorViewModel)value;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Execute returns an observable that does nothing until subscribed; RunAsync
            // subscribes to it so the load actually starts, and the result is not awaited.
            // ViewModel must already be set here or this line throws.
            this.ViewModel.LoadConfigCommand.Execute().RunAsync(CancellationToken.None);
        }

        /// <summary>
        /// Registers all view bindings for one activation; Bind is two-way, OneWayBind only pushes
        /// view-model values into the view, and BindCommand connects a command to a button.
        /// </summary>
        private void BindControls(CompositeDisposable disposable)
        {
            this.Bind(this.ViewModel, viewModel => viewModel.Server, view => view.ServerInput.Text)
                .DisposeWith(disposable);

            // WindowActive is turned into Control's Visibility through TrueToVisibleConverter.
            this.OneWayBind(this.ViewModel, vm => vm.WindowActive, v => v.Control.Visibility,
                    new TrueToVisibleConverter())
                .DisposeWith(disposable);

            // This and the next four bindings all write to the same WaitingPanel.Visibility, so
            // the panel takes the value most recently emitted by any of the five commands'
            // IsExecuting streams.
            this.WhenAnyObservable(x => x.ViewModel.UpdateStatusCommand.IsExecuting)
                .BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter())
                .DisposeWith(disposable);

            this.WhenAnyObservable(x => x.ViewModel.StartStopTimeCommand.IsExecuting)
                .BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter())
                .DisposeWith(disposable);
            
            this.WhenAnyObservable(x => x.ViewModel.CancelStopTimeCommand.IsExecuting)
                .BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter())
                .DisposeWith(disposable);
            
            this.WhenAnyObservable(x => x.ViewModel.StartBoostTimeCommand.IsExecuting)
                .BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter())
                .DisposeWith(disposable);
            
            this.WhenAnyObservable(x => x.ViewModel.CancelBoostTimeCommand.IsExecuting)
                .BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter())
                .DisposeWith(disposable);

            this.BindCommand(this.ViewModel, viewModel => viewModel.SaveConfigCommand, view => view.ContinueButton)
                .DisposeWith(disposable);
            
            // While SaveConfigCommand runs, the whole control's own Visibility follows IsExecuting
            // through TrueToHiddenConverter.
            this.WhenAnyObservable(x => x.ViewModel.SaveConfigCommand.IsExecuting)
                .BindTo(this, x => x.Visibility, null, new TrueToHiddenConverter())
                .DisposeWith(disposable);
            
            this.Bind(this.ViewModel, viewModel => viewModel.StopHours, view => view.StopTimeInput.Text).DisposeWith(disposable);
            this.Bind(this.ViewModel, vm => vm.IsStopped, v => v.IsStoppedCheckBox.IsChecked).DisposeWith(disposable);
            this.OneWayBind(this.ViewModel, vm => vm.IsStopped, v => v.IsStoppedCheckBox.ContentStringFormat, b => b ? "Снять точку со стопа".ToUpper() : "Поставить точку на стоп".ToUpper()).DisposeWith(disposable);

            this.Bind(this.ViewModel, viewModel => viewModel.BoostHours, view => view.BoostTimeInput.Text).DisposeWith(disposable);
            this.Bind(this.ViewModel, viewModel => viewModel.BoostRatio, view => view.BoostRatioInput.Text).DisposeWith(disposable);
            this.Bind(this.ViewModel, vm => vm.IsBoosted, v => v.IsBoostedCheckBox.IsChecked).DisposeWith(disposable);
            this.OneWayBind(this.ViewModel, vm => vm.IsBoosted, v => v.IsBoostedCheckBox.ContentStringFormat, b => b ? "Снять точку с буста".ToUpper() : "Поставить точку на буст".ToUpper()).DisposeWith(disposable);

            // Close and the two info buttons are plain command bindings, enabled according to each
            // command's CanExecute.
            this.BindCommand(this.ViewModel, x => x.CloseCommand, x => x.CloseButton).DisposeWith(disposable);
            this.BindCommand(this.ViewModel, x => x.ShowAutomaticCookingInfoCommand, x => x.AutomaticCookingInfoButton)
                .DisposeWith(disposable);
            this.BindCommand(this.ViewModel, x => x.ShowLocalDurationInfoCommand, x => x.LocalDurationInfoButton)
                .DisposeWith(disposable);

            // Item sources are bound one way; the lists themselves come from the view model.
            this.OneWayBind(this.ViewModel, vm => vm.SourceForCookingList, v => v.SourceForCookingList.ItemsSource)
                .DisposeWith(disposable);

            this.OneWayBind(this.ViewModel, vm => vm.ProductGroupListBindable, v => v.ProductGroupItemsControl.ItemsSource)
                .DisposeWith(disposable);
            
            // The search text is two-way, so typing updates GroupSearchStr.
            this.Bind(this.ViewModel, vm => vm.GroupSearchStr, v => v.GroupSearchInput.Text)
                .DisposeWith(disposable);

            this.BindCommand(ViewModel, vm => vm.AddSourceCommand, v => v.AddSourceForCookingButton)
                .DisposeWith(disposable);
            
            this.Bind(this.ViewModel, viewModel => viewModel.AutomaticCookingEnabled, view => view.AutomaticCookingCheckBox.IsChecked).DisposeWith(disposable);
            this.Bind(this.ViewModel, viewModel => viewModel.LocalDurationEnabled, view => view.LocalDurationCheckBox.IsChecked).DisposeWith(disposable);
            // The local-duration checkbox is enabled only while automatic cooking is on.
            this.OneWayBind(this.ViewModel, viewModel => viewModel.AutomaticCookingEnabled, view => view.LocalDurationCheckBox.IsEnabled)
                .DisposeWith(disposable);
            this.OneWayBind(this.ViewModel, viewModel => viewModel.AutomaticCookingEnabled, view => view.LocalDurationCheckBox.IsChecked,
                    b => (bool?)(b && this.ViewModel.LocalDurationEnabled))
                .DisposeWith(disposable);
            // Hidden rather than Collapsed, so the input keeps its layout space when local
            // duration is off.
            this.OneWayBind(this.ViewModel, viewModel => viewModel.LocalDurationEnabled, view => view.LocalDurationInput.Visibility,
                x => x ? Visibility.Visible : Visibility.Hidden).DisposeWith(disposable);

            // View-to-model conversion clamps the text to 0..240 and rewrites the box when it
            // changes the value: "-5" gives 0, "300" gives 240, "90" gives 90, and text that
            // int.TryParse rejects, such as "abc" or an empty box, gives 0.
            this.Bind(ViewModel, viewModel => viewModel.LocalDuration, view => view.LocalDurationInput.Text,
                    vmprop => vmprop.ToString(),
                    vprop =>
                    {
                        if (int.TryParse(vprop, out int result))
                        {
                            if (result < 0)
                            {
                                // Rewriting Text triggers the binding again, but "0" parses within
                                // range, so the second pass returns without further edits.
                                LocalDurationInput.Text = "0";
                                return 0;
                            }
                            else if (result > 240)
                            {
                                LocalDurationInput.Text = "240";
                                return 240;
                            }
                            else
                            {
                                return result;
                            }
                        }
                        else
                        {
                            LocalDurationInput.Text = "0";
                            return 0;
                        }
                    })
                .DisposeWith(disposable);

            // инстанс кухни
            this.Bind(ViewModel, viewModel => viewModel.SourceForCooking, view => view.SourceForCookingInput.Text)
                .DisposeWith(disposable);
            
            // инстанс кухни - активность поля ввода
            this.OneWayBind(this.ViewModel, viewModel => viewModel.AutomaticCookingEnabled,
                    view => view.SourceForCookingInput.Visibility, b => b ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(disposable);

            // инстанс кухни - активность кнопки
            this.OneWayBind(this.ViewModel, viewModel => viewModel.AutomaticCookingEnabled,
                    view => view.AddSourceForCookingButton.Visibility, b => b ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(disposable);

            // Together with the source input and button above, the source scroll viewer is
            // collapsed when automatic cooking is off, and the product-group scroll viewer below
            // switches between fixed heights of 208 and 498.
            this.OneWayBind(this.ViewModel, viewModel => viewModel.AutomaticCookingEnabled,
                    view => view.SourceCookingScrollViewer.Visibility, b => b ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(disposable);

            // скроллбар
            this.OneWayBind(this.ViewModel, viewModel => viewModel.AutomaticCookingEnabled,
                    view => view.ProductGroupScrollViewer.Height, b => b ? 208 : 498)
                .DisposeWith(disposable);

            // This and the following six bindings hand the view model's ViewManager to each of the
            // seven input controls, so all of them share the same instance.
            this.Bind(this.ViewModel, viewModel => viewModel.ViewManager, view => view.ServerInput.ViewManager)
                .DisposeWith(disposable);

            this.Bind(this.ViewModel, viewModel => viewModel.ViewManager, view => view.StopTimeInput.ViewManager)
                .DisposeWith(disposable);

            this.Bind(this.ViewModel, viewModel => viewModel.ViewManager, view => view.BoostTimeInput.ViewManager)
                .DisposeWith(disposable);

            this.Bind(this.ViewModel, viewModel => viewModel.ViewManager, view => view.BoostRatioInput.ViewManager)
                .DisposeWith(disposable);

            this.Bind(this.ViewModel, viewModel => viewModel.ViewManager, view => view.GroupSearchInput.ViewManager)
                .DisposeWith(disposable);

            this.Bind(this.ViewModel, viewModel => viewModel.ViewManager, view => view.LocalDurationInput.ViewManager)
                .DisposeWith(disposable);

            this.Bind(this.ViewModel, viewModel => viewModel.ViewManager, view => view.SourceForCookingInput.ViewManager)
                .DisposeWith(disposable);
        }
    }
}
