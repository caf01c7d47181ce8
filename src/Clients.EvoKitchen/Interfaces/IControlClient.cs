using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface IControlClient
	{
		RestResponse<PointStatusModel> GetStatus();
		RestResponse Pause(int minutes);
		RestResponse Resume();
		RestResponse Boost(int minutes, float ratio);
		RestResponse UnBoost();
	}
}
