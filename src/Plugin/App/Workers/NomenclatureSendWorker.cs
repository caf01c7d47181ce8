/*
 * Every 12 hours, when the remote settings enable UpdateMenuEnabled, sends the menu categories and
 * then the menu items through the nomenclature service.
 */
using System;
using Autofac;
using Awesome.Worker.Base;
using Clients.EvoKitchen.Interfaces;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Workers
{
    [Precreation]
    public class NomenclatureSendWorker : BaseWorker, IWorker
    {
        private readonly INomenclatureService _nomenclatureService;

        public NomenclatureSendWorker(INomenclatureService nomenclatureService, ILogger logger) : base("NomenclatureSendWorker",
            TimeSpan.FromHours(12), false, logger)
        {
            _nomenclatureService = nomenclatureService;
            Start();
        }

        public override void Elapsed()
        {
            // Settings are fetched on every run through a client resolved from the container, so a
            // change to UpdateMenuEnabled takes effect at the next run; null data skips the run.
            var settings = PluginContext.Container.Resolve<ISettingsClient>().GetSettings().Data;
            if (settings == null) return;
            if (!settings.UpdateMenuEnabled)
                return;
            _nomenclatureService.TrySendCategories();
            _nomenclatureService.TrySendItems();
        }
    }
}
