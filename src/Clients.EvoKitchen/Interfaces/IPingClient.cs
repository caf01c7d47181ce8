using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface IPingClient
	{
		RestResponse SendPing();
	}
}
