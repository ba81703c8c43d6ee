/*
 * Shows one farm offered for sale, with its top-view sprite, name and price. When the farm's type
 * has a premium item, the dialog offers that item for real money in place of the game-money buy.
 * Awake adds the listeners only once, and they read the item and handlers at tap time, so a later
 * Setup retargets both buttons.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Shop
{
	/// <summary>
	/// Asks before buying a farm. Premium farms are offered for real money through the premium
	/// button, the others for game money through the buy button.
	/// </summary>
	public class ShopConfirmDialog : Dialog
	{
		public delegate void BuyClickedHandler(Dialog dialog, FarmShopItem item);

		public delegate void PremBuyClickedHandler(Dialog dialog, PremPurchaseItem item);

		[SerializeField] private Image _farmImage;
		[SerializeField] private LocalizedText _nameText;
		[SerializeField] private LocalizedText _priceText;
		[SerializeField] private Button _buyButton;
		[SerializeField] private Button _premBuyButton;

		private FarmShopItem _item;
		private PremPurchaseItem _premItem;
		private BuyClickedHandler _onBuyClicked;
		private PremBuyClickedHandler _onPremBuyClicked;

		private void Awake()
		{
			_buyButton.onClick.AddListener(() => _onBuyClicked?.Invoke(this, _item));
			_premBuyButton.onClick.AddListener(() => _onPremBuyClicked?.Invoke(this, _premItem));
		}

		public void Setup(FarmShopItem item, BuyClickedHandler onBuyClicked, PremBuyClickedHandler onPremBuyClicked)
		{
			_item = item;
			_onBuyClicked = onBuyClicked;
			_onPremBuyClicked = onPremBuyClicked;

			var farmType = item.Farm.FarmType;
			// This is null for a farm type with no premium item, and that is what selects the
			// plain buy button below.
			_premItem = PremPurchaseItem.GetItem(farmType);

			// This needs an active FarmSpritesContainer in the scene: FindObjectOfType returns
			// null otherwise, and this line then throws.
			_farmImage.sprite = FindObjectOfType<FarmSpritesContainer>().GetFarmSprite(farmType, FarmViewSide.Top);
			_nameText.SetText(FarmTypeItem.Items[farmType].NameKey);
			_priceText.SetText("money_format", item.Price);

			_buyButton.gameObject.SetActive(_premItem == null);
			_premBuyButton.gameObject.SetActive(_premItem != null);
		}
	}
}
