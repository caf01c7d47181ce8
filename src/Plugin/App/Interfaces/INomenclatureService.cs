/*
 * Sends the host's categories or items to the server and returns whether the server answered OK.
 */
namespace Plugin.App.Interfaces
{
	public interface INomenclatureService
	{
		bool TrySendCategories();
		bool TrySendItems();
	}
}
