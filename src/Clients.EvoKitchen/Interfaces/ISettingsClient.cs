/*
 * Client call that reads the settings model from the server.
 */
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface ISettingsClient
	{
		IRestResponse<SettingsModel> GetSettings();
	}
}
