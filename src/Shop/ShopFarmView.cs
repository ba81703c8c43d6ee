using System;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Shop
{
	/// <summary>
	/// A shop place (or a row of the shop list) showing one farm for sale.
	/// </summary>
	public class ShopFarmView : MonoBehaviour
	{
		[SerializeField] private ShopSlot _shopSlot;
		[SerializeField] private Image _farmImage;
		[SerializeField] private LocalizedText _priceText;
		[SerializeField] private Button _button;

		public Action<ShopFarmView, FarmShopItem> OnClick;

		private FarmShopItem _farmShopItem;

		public ShopSlot ShopSlot => _shopSlot;

		public FarmShopItem FarmShopItem => _farmShopItem;

		private void Awake()
		{
			_button.onClick.AddListener(() =>
			{
				// An empty place does nothing when tapped.
				if (_farmShopItem != null)
				{
					OnClick?.Invoke(this, _farmShopItem);
				}
			});
		}

		/// <summary>
		/// A null item empties the place.
		/// </summary>
		public void SetupFarm(FarmSpritesContainer spritesContainer, FarmShopItem farmShopItem)
		{
			_farmShopItem = farmShopItem;

			_farmImage.gameObject.SetActive(farmShopItem != null);
			_priceText.gameObject.SetActive(farmShopItem != null);
			if (farmShopItem == null)
			{
				return;
			}

			// The top shelf shows the farms from above, the bottom shelf from the front.
			var side = _shopSlot <= ShopSlot.Top6 ? FarmViewSide.Top : FarmViewSide.Bot;
			_farmImage.sprite = spritesContainer.GetFarmSprite(farmShopItem.Farm.FarmType, side);
			_priceText.SetText("money_format", farmShopItem.Price);
		}
	}
}
