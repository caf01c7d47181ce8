/*
 * Client calls that post the host's categories and items to the server as lists.
 */
using System.Collections.Generic;
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
	public interface INomenclatureClient
	{
		IRestResponse SendCategories(List<CategoryModel> categories);
		IRestResponse SendItems(List<ItemModel> items);
	}
}
