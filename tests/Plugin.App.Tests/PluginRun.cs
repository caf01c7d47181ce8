/*
 * Starts a local server on a free loopback port, writes a plug-in config pointing at it into a new
 * temporary folder, and builds the plug-in on an in-memory host that logs to HostOutput. Tests
 * then drive the plug-in through Resolve and watch the server through ServerPrinted. Dispose shuts
 * down the plug-in, then the server, then deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Autofac;
using Clients.EvoKitchen.Models;
using EvoKitchenServer;
using Newtonsoft.Json;
using Plugin.Sdk.Wpf;
using Resto.Front.Api.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.App.Tests
{
	/// <summary>
	/// The plug-in started on the in-memory host, its config pointing at the server stand-in on 127.0.0.1.
	/// </summary>
	public sealed class PluginRun : IDisposable
	{
		public const string Token = "point-1";

		private readonly EvoKitchenPlugin _plugin;
		private StandInServer _server;

		public PluginRun(HostState state = null, EvoKitchenConfig config = null, bool updateMenuEnabled = false)
		{
			// Binding to port 0 lets the OS pick a free port; the listener is stopped so the
			// server can bind that same port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
			listener.Stop();
			StartServer(updateMenuEnabled);

			Folder = Directory.CreateTempSubdirectory("evokitchen").FullName;
			// Server and Token are overwritten even on a caller's config, so a passed config only
			// supplies the other settings.
			config = config ?? new EvoKitchenConfig();
			config.Server = Url;
			config.Token = Token;
			File.WriteAllText(Path.Combine(Folder, "EvoKitchenConfig.json"), JsonConvert.SerializeObject(config));
			Host = new InMemoryOperationService(state ?? new HostState(), HostOutput);
			_plugin = new EvoKitchenPlugin(Host, Folder);
		}

		public string Url { get; }
		public string Folder { get; }
		public InMemoryOperationService Host { get; }
		public StringWriter HostOutput { get; } = new StringWriter();
		public StringWriter ServerOutput { get; } = new StringWriter();

		/// <summary>
		/// Resolution goes through the static PluginContext.Container, which is why this assembly
		/// disables parallel tests.
		/// </summary>
		public T Resolve<T>() => PluginContext.Container.Resolve<T>();

		/// <summary>
		/// Together with StopServer, this lets a test restart the server on the same Url.
		/// </summary>
		public void StartServer(bool updateMenuEnabled = false) => _server = new StandInServer(Url, updateMenuEnabled, ServerOutput);

		public void StopServer() => _server.Dispose();

		public bool ServerPrinted(string line)
		{
			// Polls up to 100 times at 50 ms, roughly five seconds, because the server writes its
			// output asynchronously.
			for (var i = 0; i < 100 && !ServerOutput.ToString().Contains(line); i++)
				Thread.Sleep(50);
			return ServerOutput.ToString().Contains(line);
		}

		/// <summary>
		/// The id fills only the first Guid field, so Product(1, "x") gets
		/// 00000001-0000-0000-0000-000000000000.
		/// </summary>
		public static Product Product(int id, string name) => new Product { Id = new Guid(id, 0, 0, new byte[8]), Name = name };

		public static T Order<T>(int number, int revision, params Product[] products) where T : Order, new()
		{
			// Each order gets a fresh random Id and a fixed ResultSum of 100, with one ProductItem
			// per product.
			var order = new T { Id = Guid.NewGuid(), Number = number, Revision = revision, ResultSum = 100 };
			order.ProductItems.AddRange(products.Select(x => new ProductItem { Product = x }));
			return order;
		}

		public void Dispose()
		{
			_plugin.Dispose();
			_server.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
