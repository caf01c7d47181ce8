/*
 * Wraps the control client to read a point's operating state and to send boost, pause and their
 * reversals. GetStatus returns a tuple of status, minutes and boost ratio; for example, a response
 * with BoostedFor 30 and BoostRatio 1.5 yields (Boosted, 30, 1.5).
 */
using System;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using RestSharp;
using Serilog;

namespace Plugin.App.Services
{
	public sealed class ControlService : IControlService
	{
		private readonly IControlClient _controlClient;
		private readonly ILogger _logger;

		public ControlService(IControlClient controlClient,
			ILogger logger)
		{
			_controlClient = controlClient;
			_logger = logger;
		}

		public (PointStatus, int, float) GetStatus()
		{
			try
			{
				var result = _controlClient.GetStatus();
				// Any non-OK response, and any exception below, is reported as Unconfigured with
				// zero minutes and ratio instead of being thrown.
				if (result.StatusCode != System.Net.HttpStatusCode.OK)
				{
					return (PointStatus.Unconfigured, 0, 0);
				}

				// Pause is checked first, so if both PausedFor and BoostedFor are positive the
				// point is reported as Stopped.
				if (result.Data?.PausedFor > 0)
				{
					_logger.Information("Point status: stop for {minutes} min.", result.Data.PausedFor);
					return (PointStatus.Stopped, result.Data.PausedFor, 0);
				}
				
				if (result.Data?.BoostedFor > 0)
				{
					_logger.Information("Point status: boost for {minutes} min.", result.Data.BoostedFor);
					return (PointStatus.Boosted, result.Data.BoostedFor, result.Data.BoostRatio);
				}

				_logger.Information("Point status: normal", result.Data.BoostedFor);
				return (PointStatus.Normal, 0, 0);
			}
			catch (Exception e)
			{
				_logger.Information(e, "Failed to get point status: {ErrorMessage}", e.Message);
				return (PointStatus.Unconfigured, 0, 0);
			}
		}

		/// <summary>
		/// The setters pass straight to the client, catching no errors and returning nothing.
		/// </summary>
		public void SetBoost(int minutes, float ratio)
		{
			_controlClient.Boost(minutes, ratio);
		}

		public void SetUnBoost()
		{
			_controlClient.UnBoost();
		}

		public void SetPause(int minutes)
		{
			_controlClient.Pause(minutes);
		}

		public void SetResume()
		{
			_controlClient.Resume();
		}
	}
}
