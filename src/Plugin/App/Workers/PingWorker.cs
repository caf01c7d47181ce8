/*
 * Every 5 minutes, sends a ping through a client resolved from the container. Task.Run starts the
 * ping without waiting, so Elapsed returns at once and errors from SendPing are not seen by this
 * method.
 */
using System;
using Autofac;
using Awesome.Worker.Base;
using Clients.EvoKitchen.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Workers
{
    [Precreation]
    public class PingWorker : BaseWorker, IWorker
    {
        public PingWorker(ILogger logger) : base("PingWorker", TimeSpan.FromMinutes(5), false, logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                PluginContext.Container.Resolve<IPingClient>().SendPing();
            });
        }
    }
}
