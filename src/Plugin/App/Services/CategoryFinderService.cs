/*
 * Decides whether an order may be auto-approved by checking that every product, modifier and
 * service in it belongs to the product groups listed in AllowedCategories of the configuration.
 * The group list is read at construction and again whenever the configuration Changed stream
 * delivers a different list. Each time, it is expanded through the operation service into a flat
 * list of product IDs. IsOrderCategoriesAllowed only reads that precomputed list, so checking an
 * order does no group lookups. Disposing stops listening for configuration changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Clients.EvoKitchen.Models;
using Plugin.App.Interfaces;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Services
{
	public sealed class CategoryFinderService : IDisposable, ICategoryFinderService
	{
		private readonly BaseConfigurationService<EvoKitchenConfig> _configurationService;
		private readonly IOperationService _operationService;
		private readonly ILogger _logger;

		/// <summary>
		/// Each rebuild replaces this with a new immutable list and never edits it in place, so a
		/// reader holding the old reference sees a consistent set.
		/// </summary>
		private ImmutableList<Guid> _allowedProducts;
		private List<Guid> _allowedGroups;
		private readonly IDisposable _categoriesUpdater;

		public CategoryFinderService(BaseConfigurationService<EvoKitchenConfig> configurationService,
			IOperationService operationService, ILogger logger)
		{
			_configurationService = configurationService;
			_operationService = operationService;
			_logger = logger;
			// A missing setting counts as an empty list, which allows no product.
			_allowedGroups = _configurationService.Get().AllowedCategories ?? new List<Guid>();

			_categoriesUpdater = _configurationService.Changed.Subscribe(x =>
			{
				var allowedCategories = x.AllowedCategories ?? new List<Guid>();
				// SequenceEqual is order-sensitive, so the same IDs in a new order still trigger a
				// rebuild, while an unchanged list skips the group lookups.
				if (!allowedCategories.SequenceEqual(_allowedGroups))
				{
					_allowedGroups = allowedCategories;
					GetAllowedProductsFromCategoryList();
				};
			});
			GetAllowedProductsFromCategoryList();
		}
		
		public bool IsOrderCategoriesAllowed(IEnumerable<IOrderRootItem> items)
		{
			// The reference is read once, so a rebuild during the loop cannot switch lists midway.
			// An order with no items returns true; the first product not in the list returns
			// false.
			var products = _allowedProducts;
			var orderProducts = GetProductsIdsFromItems(items);
			foreach (var product in orderProducts)
			{
				if (!products.Contains(product))
				{
					return false;
				}
			}

			return true;
		}
		
		private void GetAllowedProductsFromCategoryList()
		{
			var allowedIdsList = new List<Guid>();
			foreach (var id in _allowedGroups)
			{
				IProductGroup group = _operationService.TryGetProductGroupById(id);

				if (group != null)
				{
					var groupIdsList = (from product in @group.GetChildProducts() select product.Id).ToList();
					allowedIdsList.AddRange(groupIdsList);
				}
				else
				{
					// An unknown group is logged and skipped, and its products stay disallowed.
					_logger.Error("Не удалось найти группу продуктов по ID: {Id}", id);
				}
			}

			_allowedProducts = allowedIdsList.ToImmutableList();
		}

		private List<Guid> GetProductsIdsFromItems(IEnumerable<IOrderRootItem> items)
		{
			var productIds = new List<Guid>();
			foreach (var orderItem in items)
			{
				// Items of any other type add no IDs and so never block an order.
				switch (orderItem)
				{
					case IOrderProductItem product:
					{
						AddProductToList(product.Product, ref productIds);
						AddModifiersToList(product.AssignedModifiers, ref productIds);
						break;
					}

					case IOrderCompoundItem compoundItem:
					{
						AddProductToList(compoundItem.PrimaryComponent?.Product, ref productIds);
						AddModifiersToList(compoundItem.PrimaryComponent?.Modifiers, ref productIds);
						AddProductToList(compoundItem.SecondaryComponent?.Product, ref productIds);
						AddModifiersToList(compoundItem.SecondaryComponent?.Modifiers, ref productIds);
						AddModifiersToList(compoundItem.CommonModifiers, ref productIds);
						break;
					}

					case IOrderServiceItem serviceItem:
					{
						AddProductToList(serviceItem.Service, ref productIds);
						break;
					}
				}
			}

			return productIds;
		}

		private void AddProductToList(IProduct product, ref List<Guid> productIds)
		{
			if (product != null)
			{
				productIds.Add(product.Id);
			}
		}

		private void AddModifiersToList(IReadOnlyList<IOrderModifierItem> modifiers, ref List<Guid> productIds)
		{
			if (modifiers != null)
			{
				foreach (var modifier in modifiers)
				{
					AddProductToList(modifier.Product, ref productIds);
				}
			}
		}

		public void Dispose()
		{
			_categoriesUpdater.Dispose();
		}
	}
}
