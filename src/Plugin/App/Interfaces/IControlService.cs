using Plugin.App.Enums;

namespace Plugin.App.Interfaces
{
	public interface IControlService
	{
		/// <summary>
		/// The point's status, the minutes left of a pause or boost, and the boost ratio.
		/// </summary>
		(PointStatus, int, float) GetStatus();
		void SetBoost(int minutes, float ratio);
		void SetUnBoost();
		void SetPause(int minutes);
		void SetResume();
	}
}
