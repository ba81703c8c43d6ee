/*
 * Lists the given FarmShopItems as ShopFarmView rows of a ListView and routes a tapped row by its
 * farm type. A type with a premium item goes to the premium handler with that item, and any other
 * goes to the buy handler with the farm. Start finds the sprites container before handing itself
 * to the list, so rows are set up only once the container is known.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Shop
{
	/// <summary>
	/// Lists the farms on sale; a tapped row buys its farm, premium farms for real money.
	/// </summary>
	public class ShopListDialog : Dialog, ListView.IListAdapter
	{
		public delegate void BuyClickedHandler(Dialog dialog, FarmShopItem item);

		public delegate void PremBuyClickedHandler(Dialog dialog, PremPurchaseItem item);

		[SerializeField] private ListView _listView;

		private List<object> _items = new List<object>();
		private BuyClickedHandler _onBuyClicked;
		private PremBuyClickedHandler _onPremBuyClicked;

		private FarmSpritesContainer _spritesContainer;

		/// <summary>
		/// Items are FarmShopItems.
		/// </summary>
		public void Setup(List<object> items, BuyClickedHandler onBuyClicked, PremBuyClickedHandler onPremBuyClicked)
		{
			_items = items;
			_onBuyClicked = onBuyClicked;
			_onPremBuyClicked = onPremBuyClicked;
		}

		protected override void Start()
		{
			base.Start();
			_spritesContainer = FindObjectOfType<FarmSpritesContainer>();
			_listView.SetAdapter(this);
		}

		public int GetItemsCount()
		{
			return _items.Count;
		}

		public void SetupView(int i, GameObject itemObject)
		{
			var farmView = itemObject.GetComponent<ShopFarmView>();
			// A null entry shows an empty place, but any entry that is not a FarmShopItem throws
			// here.
			farmView.SetupFarm(_spritesContainer, (FarmShopItem) _items[i]);
			// The handler is assigned, not added, so a reused row drops its earlier handler.
			farmView.OnClick = OnItemClicked;
		}

		private void OnItemClicked(ShopFarmView view, FarmShopItem item)
		{
			var premItem = PremPurchaseItem.GetItem(item.Farm.FarmType);
			if (premItem != null)
			{
				_onPremBuyClicked?.Invoke(this, premItem);
			}
			else
			{
				_onBuyClicked?.Invoke(this, item);
			}
		}
	}
}
