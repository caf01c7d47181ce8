/*
 * Settings read from the server through ISettingsClient: a single boolean flag.
 */
namespace Clients.EvoKitchen.Models
{
	public class SettingsModel
	{
		public bool UpdateMenuEnabled { get; set; }
	}
}
