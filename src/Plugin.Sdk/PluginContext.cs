/*
 * Static holder for the plug-in's Autofac container, which EvoKitchenPlugin assigns after building
 * it.
 */
using Autofac;

namespace Plugin.Sdk.Wpf
{
	public static class PluginContext
	{
		public static IContainer Container { get; set; }
	}
}
