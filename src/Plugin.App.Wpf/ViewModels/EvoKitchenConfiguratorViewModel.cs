/*
 * Backs a settings screen that loads a stored EvoKitchen configuration, lets the user edit the
 * server, the cooking sources, the allowed product groups and the local duration, and saves only
 * after a status request built from the new settings returns HTTP 200. It also pauses and boosts
 * the point through the control service and reflects the server's reported status back into the
 * stop and boost toggles. The IsUpdatingFromServer flag is shared by these two paths: while it is
 * set, status writes to IsStopped and IsBoosted are not sent back to the server as commands.
 * LoadConfig has to run first, because it creates SourceForCookingList and fills ProductGroupList,
 * which the add, remove and save commands rely on.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using System.Reactive;
using Clients.EvoKitchen.Imstances;
using Plugin.App.Models;
using DynamicData;
using DynamicData.Binding;
using Clients.EvoKitchen.Models;
using Resto.Front.Api;
using ReactiveUI;
using Serilog;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.Sdk.Services;
using Clients.EvoKitchen.Exceptions;
using RestSharp;
using System.Net;
using Resto.Front.Api.Data.Assortment;
using System.Windows.Threading;
using ReactiveUI.SourceGenerators;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using Clients.EvoKitchen.Interfaces;
using Resto.Front.Api.UI;
using Autofac;

namespace Plugin.App.Wpf.ViewModels
{
    public partial class EvoKitchenConfiguratorViewModel : ReactiveObject, IRoutableViewModel
    {
        /// <summary>
        /// Holds the error-logging subscriptions of the commands and AddSourceCommand itself.
        /// </summary>
        CompositeDisposable _disposables;
        IOperationService _operationService;
        ILogger _logger;
        BaseConfigurationService<EvoKitchenConfig> _configurationService;
        IControlService _controlService;
        IDialogService _dialogService;
        /// <summary>
        /// Emits a new predicate each time GroupSearchStr changes, which makes the product group
        /// pipeline filter the list again.
        /// </summary>
        IObservable<Func<ProductGroupCheckboxModel, bool>> _productGroupFilter;

        #region Приватные поля
        /// <summary>
        /// Set by LoadConfig and read there for the allowed categories; SaveConfig builds a fresh
        /// config from the current fields instead of editing this one.
        /// </summary>
        EvoKitchenConfig _config;
        #endregion

        #region Публичные поля

        [Reactive] public partial string Server { get; set; }
        /// <summary>
        /// Whole hours; multiplied by 60 before it goes to SetPause, and recomputed by UpdateStatus
        /// from the remaining minutes.
        /// </summary>
        [Reactive] public partial int StopHours { get;  set; }
        [Reactive] public partial bool IsStopped { get; set; }
        /// <summary>
        /// Whole hours, handled like StopHours but passed to SetBoost together with BoostRatio.
        /// </summary>
        [Reactive] public partial int BoostHours { get; set; }
        [Reactive] public partial float BoostRatio { get; set; }
        [Reactive] public partial bool IsBoosted { get; set; }
        /// <summary>
        /// Cleared by LoadConfig and by an unrecognised status, and set only after SaveConfig gets
        /// an HTTP 200.
        /// </summary>
        [Reactive] public partial bool IsConfigurated { get; set; }
        [Reactive] public partial string StopTime { get; set; }
        [Reactive] public partial string BoostTime { get; set; }

        [Reactive] public partial bool IsWaiting { get; set; }

        /// <summary>
        /// True while Server is non-empty, which is what enables SaveConfigCommand.
        /// </summary>
        public IObservable<bool> CanSaveConfigObservable { get; }

        [Reactive] public partial bool AutomaticCookingEnabled { get; set; }
        [Reactive] public partial bool LocalDurationEnabled { get; set; }
        [Reactive] public partial int LocalDuration { get; set; }

        /// <summary>
        /// False while a notification dialog from one of the info commands is open, and true again
        /// after it returns.
        /// </summary>
        [Reactive] public partial bool WindowActive { get; set; }

        [Reactive] public partial string SourceForCooking { get; set; }
        /// <summary>
        /// Created by LoadConfig from the stored sources; AddTerminal adds entries only if they are
        /// not already present, and RemoveSourceCommand deletes them.
        /// </summary>
        [Reactive] public partial ObservableCollection<string> SourceForCookingList { get; set; }

        #region Группы продуктов
        [Reactive] public partial string GroupSearchStr { get; set; }
        /// <summary>
        /// Holds every loaded group; the view binds to ProductGroupListBindable, which shows only
        /// the filtered and sorted subset.
        /// </summary>
        [Reactive] public partial SourceList<ProductGroupCheckboxModel> ProductGroupList { get; set; }
        [Reactive] public partial IObservableCollection<ProductGroupCheckboxModel> ProductGroupListBindable { get; set; }
        #endregion

        /// <summary>
        /// While true, changes to IsStopped and IsBoosted are treated as coming from the server, so
        /// no pause, resume, boost or unboost command is sent.
        /// </summary>
        [Reactive] public partial bool IsUpdatingFromServer { get; set; }

        #endregion

        #region UI
        /// <summary>
        /// Taken from the host screen's view, so HostScreen must be an AppRouterScreen with a view;
        /// background tasks use it to run UI work on the UI thread.
        /// </summary>
        public Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;
        #endregion

        #region Public
        public string UrlPathSegment => "EvoKitchenConfiguratorView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }

        public ReactiveCommand<Unit, Unit> UpdateStatusCommand { get; }
        public ReactiveCommand<Unit, Unit> StartStopTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelStopTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> StartBoostTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelBoostTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowAutomaticCookingInfoCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowLocalDurationInfoCommand { get; }
        /// <summary>
        /// A new command is created each time this getter is read; it closes the host window.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create(() => (HostScreen as AppRouterScreen).View.Close());

        public ReactiveCommand<string, Unit> RemoveSourceCommand { get; }
        public ReactiveCommand<Unit, Unit> AddSourceCommand { get; }

        public EvoKitchenConfiguratorViewModel(ILogger logger, IOperationService operationService, BaseConfigurationService<EvoKitchenConfig> configurationService, IScreen screen, IControlService controlService, IDialogService dialogService, IViewManager viewManager)
        {
            HostScreen = screen;
            _configurationService = configurationService;
            ViewManager = viewManager;
            _logger = logger;
            _operationService = operationService;
            _controlService = controlService;
            _dialogService = dialogService;

            WindowActive = true;
            #region Создание прокси свойств

            // An empty search string keeps every group visible at first, because Contains("") is
            // always true.
            GroupSearchStr = string.Empty;

            ProductGroupList = new SourceList<ProductGroupCheckboxModel>();

            ProductGroupListBindable = new ObservableCollectionExtended<ProductGroupCheckboxModel>();

            _productGroupFilter = this.WhenAnyValue(x => x.GroupSearchStr)
                .Select(MakeFilter);

            // Each change to the source list or to the filter re-filters the groups, sorts them by
            // name in ascending order and copies the result into the bindable collection.
            ProductGroupList.Connect()
                .Filter(_productGroupFilter)
                .Sort(SortExpressionComparer<ProductGroupCheckboxModel>.Ascending(prodGroup => prodGroup.Name))
                .Bind(ProductGroupListBindable)
                .Subscribe();



            #endregion

            CanSaveConfigObservable = this.WhenAnyValue(x => x.Server, CanSaveConfig);

            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig, CanSaveConfigObservable);
            UpdateStatusCommand = ReactiveCommand.CreateFromObservable(UpdateStatus);
            StartStopTimeCommand = ReactiveCommand.CreateFromObservable(StartStopTime);
            CancelStopTimeCommand = ReactiveCommand.CreateFromObservable(CancelStopTime);
            StartBoostTimeCommand = ReactiveCommand.CreateFromObservable(StartBoostTime);
            CancelBoostTimeCommand = ReactiveCommand.CreateFromObservable(CancelBoostTime);
            ShowAutomaticCookingInfoCommand = ReactiveCommand.CreateFromObservable(ShowAutomaticCookingInfo);
            ShowLocalDurationInfoCommand = ReactiveCommand.CreateFromObservable(ShowLocalDurationInfo);

            _disposables = new CompositeDisposable();

            // Subscribing to ThrownExceptions keeps a failing command from reaching ReactiveUI's
            // default exception handler; here each failure is only logged.
            _disposables.Add(LoadConfigCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            _disposables.Add(SaveConfigCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            _disposables.Add(ShowAutomaticCookingInfoCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            _disposables.Add(ShowLocalDurationInfoCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            _disposables.Add(StartStopTimeCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            _disposables.Add(CancelStopTimeCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            _disposables.Add(StartBoostTimeCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            _disposables.Add(CancelBoostTimeCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));

            // The flag is also cleared on failure, so later toggle changes made by the user still
            // reach the server.
            _disposables.Add(UpdateStatusCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, "При обновлении статуса произошла непредвиденная ошибка: {ErrorMessage}", ex.Message);
                IsUpdatingFromServer = false;
            }));

            // Removes the first entry equal to the given string; nothing changes if there is no
            // match.
            this.RemoveSourceCommand = ReactiveCommand.Create<string>(item =>
            {
                this.SourceForCookingList.Remove(item);
            });

            // Enabled only when the input box holds non-whitespace text.
            this.AddSourceCommand = ReactiveCommand.CreateFromObservable(AddTerminal, this.WhenAnyValue(x => x.SourceForCooking)
                                                                                    .Select(x => !string.IsNullOrWhiteSpace(x))).DisposeWith(this._disposables);


            // Starts as true, so the resets in LoadConfig send no commands; it stays true until an
            // UpdateStatus run finishes or fails, and that run happens only when a token is
            // stored.
            IsUpdatingFromServer = true;

            // Turning the toggle on pauses the point and turning it off resumes it; the command is
            // started and not awaited.
            this.WhenValueChanged(x => x.IsStopped).Subscribe(stopped =>
            {
                if (!IsUpdatingFromServer)
                {
                    if (stopped)
                    {
                        StartStopTimeCommand.Execute().RunAsync();
                    }
                    else
                    {
                        CancelStopTimeCommand.Execute().RunAsync();
                    }
                }
            });

            // Same pattern as the stop toggle: on starts a boost, off cancels it.
            this.WhenValueChanged(x => x.IsBoosted).Subscribe(boosted =>
            {
                if (!IsUpdatingFromServer)
                {
                    if (boosted)
                    {
                        StartBoostTimeCommand.Execute().RunAsync();
                    }
                    else
                    {
                        CancelBoostTimeCommand.Execute().RunAsync();
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Создание предиката для фильтрации ProductGroup по введенной в фильтр строке
        /// </summary>
        /// <param name="searchStr"> Поисковая строка </param>
        /// <returns> Predicate для фильтрации групп товаров </returns>
        Func<ProductGroupCheckboxModel, bool> MakeFilter(string searchStr)
        {
            // Case-insensitive substring match done by lower-casing both sides; for example, "нап"
            // matches a group named "Напитки".
            return (prodGroup) => prodGroup.Name.ToLower().Contains(searchStr.ToLower());
        }

        #region command methods
        /// <summary>
        /// Runs on the main thread scheduler because the dialog and the WindowActive changes are UI
        /// work.
        /// </summary>
        public IObservable<Unit> ShowAutomaticCookingInfo()
        {
            return Observable.Start(() => {
                WindowActive = false;
                _dialogService.ShowNotification("АВТОПЕРЕВОД В СТАТУС ГОТОВИТЬСЯ", 
                    "При переводе кнопки в активный режим, заказы доставки и самовывоза из указанных источников, будут переводится в статус “Готовится” автоматически", "ПОНЯТНО");
                WindowActive = true;
                }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Same pattern as ShowAutomaticCookingInfo, with the text that explains the local duration
        /// option.
        /// </summary>
        public IObservable<Unit> ShowLocalDurationInfo()
        {
            return Observable.Start(() => {
                WindowActive = false;
                _dialogService.ShowNotification("Использовать локальный duration",
                    "При переводе кнопки в активный режим, доступна функция введения времени по прошествии, которого перевод заказов самовывоза из указанных источников в статус “Готовится” будет производится автоматическим.", "ПОНЯТНО");
                WindowActive = true;
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Converts hours to minutes (StopHours 2 sends 120) and then starts a status refresh so
        /// the toggles show what the server now reports.
        /// </summary>
        public IObservable<Unit> StartStopTime()
        {
            return Observable.Start(() =>
            {
                _logger.Information("Stop setting worked");
                _controlService.SetPause(StopHours * 60);
                UpdateStatusCommand.Execute().RunAsync();
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// StartAsync on the main scheduler only starts the task; the SetBoost call itself runs on
        /// a thread-pool thread, followed by a status refresh.
        /// </summary>
        public IObservable<Unit> StartBoostTime()
        {
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() => 
                {
                    _logger.Information("Boost setting worked");
                    _controlService.SetBoost(BoostHours * 60, BoostRatio);
                    UpdateStatusCommand.Execute().RunAsync();
                });
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Resumes the point on a thread-pool thread, then refreshes the status.
        /// </summary>
        public IObservable<Unit> CancelStopTime()
        {
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() => {
                    _logger.Information("Resume setting worked");
                    _controlService.SetResume();
                    UpdateStatusCommand.Execute().RunAsync();
                });
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Ends the boost on a thread-pool thread, then refreshes the status.
        /// </summary>
        public IObservable<Unit> CancelBoostTime()
        {
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() => {
                    _logger.Information("UnBoost setting worked");
                    _controlService.SetUnBoost();
                    UpdateStatusCommand.Execute().RunAsync();
                });
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Copies the stored values into the bound properties and resets the stop, boost and
        /// configured flags to false. AutomaticCookingEnabled becomes true when no value is stored.
        /// Product groups come from the operation service and are checked when their id is in
        /// AllowedCategories; AddRange appends them without clearing the list.
        /// </summary>
        public IObservable<Unit> LoadConfig()
        {
            return Observable.Start(() =>
            {
                _config = _configurationService.Load();
                Server = _config.Server;
                IsStopped = false;
                IsBoosted = false;
                IsConfigurated = false;
                LocalDurationEnabled = _config.LocalDurationEnabled;
                LocalDuration = _config.LocalDuration;
                AutomaticCookingEnabled = _config.AutomaticCookingEnabled.GetValueOrDefault(true);
                SourceForCookingList = new ObservableCollection<string>(_config.SourcesForCooking);
                
                ProductGroupList.AddRange(_operationService.GetProductGroups().Select(x => new ProductGroupCheckboxModel()
                {
                    Id = x.Id,
                    Name = x.Name,
                    Selected = _config.AllowedCategories.Contains(x.Id)
                }));

                // A stored token exists only after an earlier successful save, so the server's
                // status is requested only for a plugin that has already been set up.
                if (!String.IsNullOrEmpty(_config.Token))
                {
                    UpdateStatusCommand.Execute().RunAsync();
                }

            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Only a null or empty server is rejected; a string of spaces passes.
        /// </summary>
        internal bool CanSaveConfig(string server)
        {
            if(String.IsNullOrEmpty(server))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The body runs on a thread-pool thread, so every dialog and the window close go through
        /// Dispatcher.Invoke. The token is the host terminal group's id, and AllowedCategories
        /// takes the checked groups from all items, including any hidden by the search filter. A
        /// client is resolved with the new config and asked for its status: only HTTP 200 saves the
        /// config and closes the window, any other code shows a connection error, and nothing is
        /// saved in either failure case.
        /// </summary>
        public IObservable<Unit> SaveConfig()
        {
            return Observable.StartAsync(() =>
            {
                return Task.Factory.StartNew(() => {

                    var newConfig = new EvoKitchenConfig()
                    {
                        Server = Server,
                        Token = _operationService.GetHostTerminalsGroup().Id.ToString(),
                        AutomaticCookingEnabled = AutomaticCookingEnabled,
                        SourcesForCooking = SourceForCookingList.ToList(),
                        LocalDurationEnabled = LocalDurationEnabled,
                        LocalDuration = LocalDuration,
                        AllowedCategories = ProductGroupList.Items.Where(x => x.Selected).Select(x => x.Id).ToList()
                    };
                    // Catches failures from resolving the client, from the status request and from
                    // saving, and shows the exception message instead of passing the error to the
                    // command.
                    try
                    {
                        if (PluginContext.Container.Resolve<IControlClient>(new NamedParameter("evoKitchenConfig", newConfig)).GetStatus().StatusCode == HttpStatusCode.OK)
                        {
                            _configurationService.Save(newConfig);
                            IsConfigurated = true;
                            Dispatcher.Invoke(() =>
                            {
                                _dialogService.ShowNotification("ПЛАГИН УСПЕШНО АКТИВИРОВАН", "", "ХОРОШО");
                                (HostScreen as AppRouterScreen).View.Close();
                            });
                        }
                        else
                        {
                            Dispatcher.Invoke(() =>
                            {
                                _dialogService.ShowNotification("ОШИБКА", "Не удалось отправить данные, проверьте подключение к интернету.", "НАЗАД");
                            });
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _dialogService.ShowNotification("ОШИБКА", "Проверьте корректность введенных данных. Ошибка: " + ex.Message, "Назад");
                        });
                        return;
                    }
                    
                });
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// The flag is set on the UI thread when the command runs, before the status is read, so
        /// setting IsStopped and IsBoosted below does not send commands back to the server. Each
        /// status leaves at most one of the two toggles on. Any status other than Normal, Boosted
        /// or Stopped clears everything, including IsConfigurated.
        /// </summary>
        IObservable<Unit> UpdateStatus()
        {
            Dispatcher.Invoke(() => IsUpdatingFromServer = true);
            return Observable.Start(() =>
            {
                var (status, remaining_duration, boost_ratio) = _controlService.GetStatus();
                if (status == PointStatus.Normal)
                {
                    IsStopped = false;
                    IsBoosted = false;
                    StopHours = 0;
                    BoostHours = 0;
                    BoostRatio = 0;
                }
                else if (status == PointStatus.Boosted)
                {
                    StopHours = 0;
                    // Remaining minutes are rounded up to whole hours: 90 gives 2, 60 gives 1 and
                    // 0 gives 0.
                    BoostHours = (Int32)Math.Ceiling(remaining_duration / 60d);
                    BoostRatio = boost_ratio;
                    IsBoosted = true;
                    IsStopped = false;
                }
                else if(status == PointStatus.Stopped)
                {
                    BoostHours = 0;
                    StopHours = (Int32)Math.Ceiling(remaining_duration / 60d);
                    IsBoosted = false;
                    IsStopped = true;
                    BoostRatio = 0;
                }
                else
                {
                    IsStopped = false;
                    IsBoosted = false;
                    StopHours = 0;
                    BoostHours = 0;
                    BoostRatio = 0;
                    IsConfigurated = false;
                }
                IsUpdatingFromServer = false;
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Adds the typed source only if no exactly equal, case-sensitive entry exists, then clears
        /// the input either way, which disables AddSourceCommand again.
        /// </summary>
        public IObservable<Unit> AddTerminal() {
            return Observable.Start(() =>
            {
                if(!this.SourceForCookingList.Any(item => item == this.SourceForCooking)) 
                {
                    this.SourceForCookingList.Add(this.SourceForCooking);
                }

                this.SourceForCooking = String.Empty;
            
            }, RxApp.MainThreadScheduler);
        }

        #endregion
    }
}
