/*
 * Presents a building's product storage in a panel: slot counts, fill ratio and a per-product list
 * of row view models. Each row's buttons call back into this module to dump a product, send it to
 * the closest warehouse, or choose a manual destination. The products getter rebuilds the rows on
 * every read and reuses row objects from an object pool, so the same instances persist between
 * reads. Warehouse sends go through a SendToWarehouseOperation resolved lazily from the building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public class ProductStorageUIView : BuildingPanelModuleViewModel
	{
		public class ProductUIViewModel
		{
			public ProductStorageUIView module { get; set; }

			public ProductDefinition product { get; set; }

			public IProductStorage storage { get; set; }

			public int amount { get; set; }

			/// <summary>
			/// When no closest warehouse is available, both canSendToWarehouse and
			/// warehouseHasNoSpace are false. Otherwise exactly one is true, depending on whether
			/// the whole stored amount fits.
			/// </summary>
			public bool canSendToWarehouse => module.canSendToClosestWarehouse && module.CanSend(product, amount);

			public bool warehouseHasNoSpace => module.canSendToClosestWarehouse && !module.CanSend(product, amount);

			public void BeginSelectingDestinationForProduct()
			{
				module.BeginSelectingDestinationForProduct(product);
			}

			public void Dump()
			{
				module.Dump(product);
			}

			public void SendToWarehouse()
			{
				module.SendToWarehouse(product);
			}
		}

		[GameDataObjectProperty(typeof(BuildingPanelModule))]
		public BuildingPanelModule destinationsModule;

		public LazyComponentRef<SendToWarehouseOperation> _sendOperation;

		public IProductStorage storage => building?.storage;

		public SendToWarehouseOperation sendOperation => _sendOperation.Get(building);

		public int slots => storage?.GetSlots() ?? 0;

		public int freeSlots => storage?.freeSlots ?? 0;

		public int occupiedSlots => storage?.occupiedSlots ?? 0;

		public float storedPercentage
		{
			get
			{
				// Guards against division by zero. For example, 3 occupied of 8 slots gives 0.375,
				// and 0 slots gives 0.
				if (slots <= 0)
				{
					return 0f;
				}
				return (float)occupiedSlots / (float)slots;
			}
		}

		/// <summary>
		/// The slot count is hidden when the storage is product-specific.
		/// </summary>
		public bool showStorageSlotCount => !(storage is ProductSpecificProductStorage);

		public bool canSendToClosestWarehouse => sendOperation?.canSend ?? false;

		public bool isEmpty => storage?.isEmpty ?? true;

		private ObjectPool<ProductUIViewModel> _productPool = new ObjectPool<ProductUIViewModel>(() => new ProductUIViewModel(), null, null);

		private List<ProductUIViewModel> _products = new List<ProductUIViewModel>();

		public bool CanSend(ProductDefinition product, int amount)
		{
			return sendOperation?.CanSend(product, amount) ?? false;
		}

		public List<ProductUIViewModel> products
		{
			get
			{
				if (storage == null)
				{
					// Without storage the rows are dropped from the list but are not returned to
					// the pool.
					_products.Clear();
					return _products;
				}
				List<ProductDefinition> list = ListPool<ProductDefinition>.Get();
				storage.WriteAvailableProducts(list);
				// Trims surplus rows from the end and returns them to the pool. For example, 5
				// rows and 3 products return rows 4 and 3.
				for (int i = _products.Count - 1; i >= list.Count; i--)
				{
					_productPool.Return(_products[i]);
					_products.RemoveAt(i);
				}
				// Sorting by name, ignoring case, keeps the row order stable between reads. Row j
				// is then rebound to whatever product sits at position j.
				list.Sort((ProductDefinition x, ProductDefinition y) => string.Compare(x.productName, y.productName, StringComparison.OrdinalIgnoreCase));
				for (int j = 0; j < list.Count; j++)
				{
					ProductDefinition productDefinition = list[j];
					ProductUIViewModel productUIViewModel;
					if (j < _products.Count)
					{
						productUIViewModel = _products[j];
					}
					else
					{
						// Only rows newly taken from the pool are bound to this module; reused
						// rows already carry that binding.
						productUIViewModel = _productPool.Get();
						productUIViewModel.module = this;
						_products.Add(productUIViewModel);
					}
					productUIViewModel.product = productDefinition;
					productUIViewModel.storage = storage;
					productUIViewModel.amount = storage.Count(list[j]);
				}
				// The temporary list goes back to its pool after the rows are bound, so it must
				// not be kept beyond this getter.
				ListPool<ProductDefinition>.Return(list);
				return _products;
			}
		}

		public void Dump(ProductDefinition definition)
		{
			storage.Clear(definition);
		}

		public void DumpAll()
		{
			storage.Clear();
		}

		public void SendToWarehouse(ProductDefinition product)
		{
			sendOperation?.Send(product);
		}

		public void BeginSelectingDestinationForProduct(ProductDefinition product)
		{
			// Only the local player's own building can start destination selection.
			if (!building || building.GetOwner() != Player.localPlayer)
			{
				return;
			}
			ManualDestinationManager component = building.GetComponent<ManualDestinationManager>();
			if (!component)
			{
				return;
			}
			// If every manual slot already has a destination, nothing happens.
			ManualDestinationSlot slotWithoutDestination = component.GetSlotWithoutDestination();
			if (slotWithoutDestination != null)
			{
				ManagerBehaviour<TooltipManager>.instance.CloseProductTooltip();
				// Before selection starts, the building's export-forbidden flag is cleared, the
				// slot is unpaused and given the product. The panel then switches to the
				// destinations module and begins selection for that slot.
				building.logistics.options &= ~LogisticsUserOptions.ExportingForbidden;
				slotWithoutDestination.paused = false;
				slotWithoutDestination.product = product;
				buildingPanel.SelectModule(destinationsModule).GetComponent<DestinationsPanelViewModel>().BeginDestinationSelection(slotWithoutDestination);
			}
		}
	}
}
