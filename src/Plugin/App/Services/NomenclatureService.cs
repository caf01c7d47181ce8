/*
 * Reads the host's product groups and sends either the groups or all the products under them to
 * the server. Sending goes through ResponseHelper.TrySend, which turns exceptions and non-OK
 * answers into a logged false.
 */
using System;
using System.Linq;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services
{
	public sealed class NomenclatureService : INomenclatureService
	{
		/// <summary>
		/// A factory, so each send resolves a client at call time; that client gets the config
		/// current at that moment, and a blank server throws inside TrySend, where it is logged.
		/// </summary>
		private readonly Func<INomenclatureClient> _nomenclatureClient;
		private readonly IOperationService _operationService;
		private readonly ILogger _logger;

		public NomenclatureService(Func<INomenclatureClient> nomenclatureClient, IOperationService operationService, ILogger logger)
		{
			_nomenclatureClient = nomenclatureClient;
			_operationService = operationService;
			_logger = logger;
		}

		public bool TrySendCategories()
		{
			// The list is built before TrySend, so an exception while reading host data propagates
			// instead of becoming false.
			var categories = _operationService.GetProductGroups()
				.Select(x => new CategoryModel { Id = x.Id, Name = x.Name })
				.ToList();
			return ResponseHelper.TrySend("Categories", () => _nomenclatureClient().SendCategories(categories), _logger);
		}

		public bool TrySendItems()
		{
			// Flattens every group's child products, each tagged with its group's id; empty groups
			// add nothing.
			var items = _operationService.GetProductGroups()
				.SelectMany(group => group.GetChildProducts().Select(x => new ItemModel { Id = x.Id, Name = x.Name, CategoryId = group.Id }))
				.ToList();
			return ResponseHelper.TrySend("Items", () => _nomenclatureClient().SendItems(items), _logger);
		}
	}
}
