using Serilog;

namespace Plugin.Sdk.Extensions
{
	public static class LoggerExtensions
	{
		/// <summary>
		/// The logger whose events a Sentry sink skips.
		/// </summary>
		public static ILogger WithoutSentry(this ILogger logger) => logger.ForContext("WithoutSentry", true);
	}
}
