using System;
using Plugin.App.Interfaces;

namespace Plugin.App.Services
{
	public sealed class NomenclatureService : INomenclatureService
	{
		public bool TrySendCategories() => throw new NotImplementedException();

		public bool TrySendItems() => throw new NotImplementedException();
	}
}
