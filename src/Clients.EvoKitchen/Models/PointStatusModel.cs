namespace Clients.EvoKitchen.Models
{
	public class PointStatusModel
	{
		/// <summary>Minutes left of the pause.</summary>
		public int PausedFor { get; set; }
		/// <summary>Minutes left of the boost.</summary>
		public int BoostedFor { get; set; }
		public float BoostRatio { get; set; }
	}
}
