using System.Collections.Generic;
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface INomenclatureClient
	{
		RestResponse SendCategories(List<CategoryModel> categories);
		RestResponse SendItems(List<ItemModel> items);
	}
}
