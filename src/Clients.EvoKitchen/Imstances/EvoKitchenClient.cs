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

		public RestResponse<PointStatusModel> GetStatus() => Execute<PointStatusModel>(new RestRequest("api/status"));

		public RestResponse Pause(int minutes) => Post("api/pause", new { minutes });

		public RestResponse Resume() => Post("api/resume", new { });

		public RestResponse Boost(int minutes, float ratio) => Post("api/boost", new { minutes, ratio });

		public RestResponse UnBoost() => Post("api/unboost", new { });

		public RestResponse SendPing() => Post("api/ping", new { });

		public RestResponse<SettingsModel> GetSettings() => Execute<SettingsModel>(new RestRequest("api/settings"));

		public RestResponse SendOrders(List<OrderModel> orders) => Post("api/orders", orders);

		public RestResponse SendCategories(List<CategoryModel> categories) => Post("api/categories", categories);

		public RestResponse SendItems(List<ItemModel> items) => Post("api/items", items);

		private RestResponse Post(string resource, object body)
		{
			return Execute<object>(new RestRequest(resource, Method.Post).AddJsonBody(body));
		}

		private RestResponse<T> Execute<T>(RestRequest request)
		{
			if (string.IsNullOrWhiteSpace(_config.Server))
				throw new ServerNotConfiguredException();
			using (var client = new RestClient(_config.Server))
			{
				request.AddHeader(TokenHeader, _config.Token ?? string.Empty);
				return client.Execute<T>(request);
			}
		}
	}
}
