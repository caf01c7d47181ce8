/*
 * Client call that posts a batch of order models in one request.
 */
using System.Collections.Generic;
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface IOrderClient
	{
		IRestResponse SendOrders(List<OrderModel> orders);
	}
}
