using System;
using System.Net;
using RestSharp;
using Serilog;

namespace Plugin.App.Helpers
{
	public static class ResponseHelper
	{
		/// <summary>
		/// Sends through the client; true only when the server answers OK, else false, logged.
		/// </summary>
		public static bool TrySend(string what, Func<IRestResponse> send, ILogger logger)
		{
			try
			{
				var response = send();
				if (response.StatusCode == HttpStatusCode.OK)
				{
					logger.Information("{What} sent", what);
					return true;
				}

				logger.Warning("{What} not sent, the server answered {StatusCode}: {ErrorMessage}", what, response.StatusCode, response.ErrorMessage);
			}
			catch (Exception e)
			{
				logger.Error(e, "{What} not sent: {ErrorMessage}", what, e.Message);
			}

			return false;
		}
	}
}
