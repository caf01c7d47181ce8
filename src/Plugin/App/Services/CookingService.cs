using System;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Services
{
	public sealed class CookingService : ICookingService
	{
		public void StartOrderCooking(IDeliveryOrder order, IOperationService operationService) => throw new NotImplementedException();
	}
}
