/*
 * Wraps the EvoKitchen HTTP API with RestSharp. Each public call builds a request for a fixed
 * resource and hands it to Execute, which checks the server, adds the token header and creates a
 * new RestClient for that single call. POST calls send their argument as a JSON body, and GET
 * calls deserialize the answer into the typed model.
 */
using System.Collections.Generic;
using Clients.EvoKitchen.Exceptions;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Imstances
{
	/// <summary>
	/// The EvoKitchen server's API; each request carries the point's token.
	/// </summary>
	public sealed class EvoKitchenClient : IControlClient, IPingClient, ISettingsClient, IOrderClient, INomenclatureClient
	{
		public const string TokenHeader = "Token";

		private readonly EvoKitchenConfig _config;

		public EvoKitchenClient(EvoKitchenConfig evoKitchenConfig)
		{
			_config = evoKitchenConfig;
		}

		public IRestResponse<PointStatusModel> GetStatus() => Execute<PointStatusModel>(new RestRequest("api/status"));

		public IRestResponse Pause(int minutes) => Post("api/pause", new { Minutes = minutes });

		public IRestResponse Resume() => Post("api/resume", new { });

		public IRestResponse Boost(int minutes, float ratio) => Post("api/boost", new { Minutes = minutes, Ratio = ratio });

		public IRestResponse UnBoost() => Post("api/unboost", new { });

		public IRestResponse SendPing() => Post("api/ping", new { });

		public IRestResponse<SettingsModel> GetSettings() => Execute<SettingsModel>(new RestRequest("api/settings"));

		public IRestResponse SendOrders(List<OrderModel> orders) => Post("api/orders", orders);

		public IRestResponse SendCategories(List<CategoryModel> categories) => Post("api/categories", categories);

		public IRestResponse SendItems(List<ItemModel> items) => Post("api/items", items);

		private IRestResponse Post(string resource, object body)
		{
			// Posts deserialize into object, so callers use only the status and raw response; an
			// empty anonymous object is sent as an empty JSON object.
			return Execute<object>(new RestRequest(resource, Method.POST).AddJsonBody(body));
		}

		private IRestResponse<T> Execute<T>(IRestRequest request)
		{
			// Checked on each request, so a blank server fails every call with this exception
			// before anything reaches the network.
			if (string.IsNullOrWhiteSpace(_config.Server))
				throw new ServerNotConfiguredException();
			// A null token still sends the header, with an empty value.
			request.AddHeader(TokenHeader, _config.Token ?? string.Empty);
			// Server is the base URL, and resources such as "api/status" are resolved against it.
			return new RestClient(_config.Server).Execute<T>(request);
		}
	}
}
