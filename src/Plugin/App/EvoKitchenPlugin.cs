/*
 * Entry point that the host constructs. It logs to EvoKitchen.log and keeps its config in
 * EvoKitchenConfig.json, both in the plug-in folder. It registers the host services, the
 * EvoKitchen client and the app services in an Autofac container, then resolves each [Precreation]
 * class once so it starts working. When Plugin.App.Wpf.dll sits beside this assembly, its types
 * are added to the container and its [Precreation] classes are found too.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Clients.EvoKitchen.Imstances;
using Clients.EvoKitchen.Models;
using Plugin.App.Services;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Resto.Front.Api;
using Serilog;
using Serilog.Core;

namespace Plugin.App
{
	/// <summary>
	/// The plug-in that the host constructs: builds the container and creates every [Precreation] class once.
	/// </summary>
	public sealed class EvoKitchenPlugin : IFrontPlugin
	{
		private readonly Logger _logger;
		private readonly IContainer _container;

		public EvoKitchenPlugin(IOperationService operationService, string pluginFolder)
		{
			_logger = new LoggerConfiguration()
				.WriteTo.File(Path.Combine(pluginFolder, "EvoKitchen.log"))
				.CreateLogger();
			var configurationService = new BaseConfigurationService<EvoKitchenConfig>(Path.Combine(pluginFolder, "EvoKitchenConfig.json"));

			var builder = new ContainerBuilder();
			// ExternallyOwned keeps the container from disposing the logger and the host service;
			// Dispose closes the logger itself, after the container.
			builder.RegisterInstance(_logger).As<ILogger>().ExternallyOwned();
			builder.RegisterInstance(operationService).ExternallyOwned();
			// These lambda registrations run on every resolve, so each new client or service gets
			// the current credentials and the config cached at that moment.
			builder.Register(c => operationService.GetCredentials());
			builder.RegisterInstance(configurationService);
			builder.Register(c => configurationService.Get());
			builder.RegisterType<EvoKitchenClient>().AsImplementedInterfaces();
			builder.RegisterType<ControlService>().AsImplementedInterfaces();
			builder.RegisterType<OrderService>().AsImplementedInterfaces();
			builder.RegisterType<NomenclatureService>().AsImplementedInterfaces();
			builder.RegisterType<CookingService>().AsImplementedInterfaces();
			// The category finder is shared; the other services get a new instance on every
			// resolve.
			builder.RegisterType<CategoryFinderService>().AsImplementedInterfaces().SingleInstance();

			var assemblies = new List<Assembly> { typeof(EvoKitchenPlugin).Assembly };
			var wpfAssemblyPath = Path.Combine(Path.GetDirectoryName(typeof(EvoKitchenPlugin).Assembly.Location), "Plugin.App.Wpf.dll");
			if (File.Exists(wpfAssemblyPath))
			{
				assemblies.Add(Assembly.LoadFrom(wpfAssemblyPath));
				// AsSelf lets the configurator view model be resolved by its concrete type.
				builder.RegisterAssemblyTypes(assemblies.Last()).AsSelf();
			}

			var precreated = assemblies.SelectMany(x => x.GetTypes())
				.Where(x => x.GetCustomAttribute<PrecreationAttribute>() != null)
				.ToList();
			foreach (var type in precreated)
			{
				builder.RegisterType(type).AsSelf().AsImplementedInterfaces().SingleInstance();
			}

			_container = builder.Build();
			// Set before the precreated classes are resolved, so any of them that uses
			// PluginContext.Container finds it.
			PluginContext.Container = _container;
			foreach (var type in precreated)
			{
				// Each is a singleton; the container keeps it and disposes it with the container
				// if it is disposable.
				_container.Resolve(type);
			}
			_logger.Information("EvoKitchen plug-in started: {Classes}", precreated.Select(x => x.Name));
		}

		public void Dispose()
		{
			_container.Dispose();
			_logger.Information("EvoKitchen plug-in stopped");
			_logger.Dispose();
		}
	}
}
