using System.Windows.Controls;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Controls
{
	/// <summary>
	/// A text input on the terminal's touch screen.
	/// </summary>
	public class TouchInputWithDescription : TextBox
	{
		/// <summary>
		/// The host's view manager.
		/// </summary>
		public IViewManager ViewManager { get; set; }
	}
}
