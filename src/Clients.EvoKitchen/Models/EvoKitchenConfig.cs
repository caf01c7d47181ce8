/*
 * The plug-in's settings, which EvoKitchenPlugin loads from and saves to its JSON config file.
 */
using System;
using System.Collections.Generic;

namespace Clients.EvoKitchen.Models
{
	public class EvoKitchenConfig
	{
		public string Server { get; set; }
		public string Token { get; set; }
		/// <summary>
		/// Nullable, so "never set" stays distinct from false.
		/// </summary>
		public bool? AutomaticCookingEnabled { get; set; }
		/// <summary>
		/// Both lists start empty, so a new config has no null lists; JSON with an explicit null
		/// can still set them to null.
		/// </summary>
		public List<string> SourcesForCooking { get; set; } = new List<string>();
		public bool LocalDurationEnabled { get; set; }
		public int LocalDuration { get; set; }
		public List<Guid> AllowedCategories { get; set; } = new List<Guid>();
	}
}
