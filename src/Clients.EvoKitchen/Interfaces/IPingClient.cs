/*
 * Client call that posts an empty ping body to the server.
 */
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface IPingClient
	{
		IRestResponse SendPing();
	}
}
