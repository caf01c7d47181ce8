/*
 * Checks that a started plug-in pings the server with the configured token, logs its workers, and
 * lets the control service move the point between states.
 */
using System.IO;
using Clients.EvoKitchen.Models;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Workers;
using Plugin.Sdk.Services;
using Xunit;

namespace Plugin.App.Tests
{
	public class StartAndControlTests
	{
		[Fact]
		public void StartedPluginPingsServerWithConfigToken()
		{
			using (var run = new PluginRun())
			{
				// Calls the worker's tick directly so the test need not wait for its timer.
				run.Resolve<PingWorker>().Elapsed();

				Assert.True(run.ServerPrinted($"[{PluginRun.Token}] ping"));
				var log = File.ReadAllText(Path.Combine(run.Folder, "EvoKitchen.log"));
				// The startup log must name each of these workers in quotes.
				foreach (var worker in new[] { "CookingWorker", "NomenclatureSendWorker", "OrderSendWorker", "PingWorker", "ProductCategoryWorker" })
					Assert.Contains($"\"{worker}\"", log);
			}
		}

		[Fact]
		public void ControlServicePausesBoostsAndResumesThePoint()
		{
			using (var run = new PluginRun())
			{
				var control = run.Resolve<IControlService>();
				// The tuple holds the status, the duration passed in, and the boost factor.
				Assert.Equal((PointStatus.Normal, 0, 0f), control.GetStatus());

				control.SetPause(90);
				Assert.Equal((PointStatus.Stopped, 90, 0f), control.GetStatus());
				control.SetResume();
				control.SetBoost(60, 1.5f);
				Assert.Equal((PointStatus.Boosted, 60, 1.5f), control.GetStatus());
				control.SetUnBoost();
				Assert.Equal((PointStatus.Normal, 0, 0f), control.GetStatus());

				// Saving a config for another server leaves the point Unconfigured.
				run.Resolve<BaseConfigurationService<EvoKitchenConfig>>().Save(new EvoKitchenConfig { Server = "http://127.0.0.1:9/", Token = PluginRun.Token });
				Assert.Equal(PointStatus.Unconfigured, run.Resolve<IControlService>().GetStatus().Item1);
			}
		}
	}
}
