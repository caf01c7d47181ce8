/*
 * Thrown before any request when the client's server address is blank.
 */
using System;

namespace Clients.EvoKitchen.Exceptions
{
	public class ServerNotConfiguredException : Exception
	{
		public ServerNotConfiguredException() : base("The EvoKitchen server is not set in the config")
		{
		}
	}
}
