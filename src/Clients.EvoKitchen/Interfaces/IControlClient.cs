/*
 * Declares the point-control calls (status, pause, resume, boost and unboost), each returning the
 * raw RestSharp response.
 */
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface IControlClient
	{
		IRestResponse<PointStatusModel> GetStatus();
		IRestResponse Pause(int minutes);
		IRestResponse Resume();
		IRestResponse Boost(int minutes, float ratio);
		IRestResponse UnBoost();
	}
}
