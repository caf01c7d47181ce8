// Stand-in of the iikoFront host API (Resto.Front.Api): only the members that the plug-in calls.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Data.Assortment
{
	public interface IProduct
	{
		Guid Id { get; }
		string Name { get; }
	}

	public interface IProductGroup
	{
		Guid Id { get; }
		string Name { get; }
		IReadOnlyList<IProduct> GetChildProducts();
	}
}
