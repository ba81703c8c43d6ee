/*
 * Runs the shop screen, which shows one farm offer per slot view and handles buying. Start wires
 * the buttons and each view's click event, then Restart asks ShopUtils to refresh the saved slot
 * contents and rebuilds the offers from them. Every purchase path either deducts in-game money and
 * moves the farm into the inventory, or goes through the paid purchase helper. Each successful
 * money purchase clears its slot view and records the purchase time through ShopUtils, which
 * controls when that slot is refilled.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Shop
{
	public class ShopScene : MonoBehaviour
	{
		#region Unity Inspector

		/// <summary>
		/// One view per shop slot; each view's ShopSlot decides which farm type SetupFarms places
		/// in it.
		/// </summary>
		[SerializeField] private ShopFarmView[] _farmViews;
		
		[SerializeField] private Button _shopListButton;
		[SerializeField] private Button _premShopButton;
		[SerializeField] private Button _resetPurchaseTimeButton;

		#endregion
	
		/// <summary>
		/// Offers currently on display. SetupFarms rebuilds this list and a money purchase removes
		/// its item, so it never holds a bought farm.
		/// </summary>
		private readonly List<FarmShopItem> _farmShopItems = new List<FarmShopItem>();
	
		private FarmSpritesContainer _spritesContainer;
		
		private void Start()
		{
			_spritesContainer = FindObjectOfType<FarmSpritesContainer>();
				
			_premShopButton.onClick.AddListener(ShowPremShopDialog);
			_shopListButton.onClick.AddListener(ShowShopListDialog);
			_resetPurchaseTimeButton.onClick.AddListener(ShowResetRedeemTimeDialog);
				
			foreach (var farmView in _farmViews)
			{
				farmView.OnClick += OnFarmViewClick;
			}

			Restart();
		}

		/// <summary>
		/// A non-forced refresh: only slots whose interval has passed get a new farm type before
		/// the views are rebuilt.
		/// </summary>
		public void Restart()
		{
			ShopUtils.UpdateSlots(ShopUtils.GetUnlockedFarmTypes(), ShopUtils.GetLockedFarmTypes());
			SetupFarms();
		}

		private void SetupFarms()
		{
			// Cleared first so a rebuild after a refresh or a forced reset never keeps stale
			// offers.
			_farmShopItems.Clear();

			var lockedFarmTypes = ShopUtils.GetLockedFarmTypes();
			foreach (var farmView in _farmViews)
			{
				var farmType = ShopUtils.GetFarmType(farmView.ShopSlot, lockedFarmTypes);
				// A slot resolving to FarmType.None, for example one just bought and not yet
				// refilled, is shown empty with a null item.
				if (farmType != FarmType.None)
				{
					var farm = ShopUtils.CreateNewFarm(farmType);
					farm.SetNormalDuration(true);
					// The offer price is read from the farm type catalog, the same value
					// CreateNewFarm stores on the farm.
					var farmShopItem = new FarmShopItem(farm, FarmTypeItem.Items[farm.FarmType].Price.Value);
					farmView.SetupFarm(_spritesContainer, farmShopItem);
					_farmShopItems.Add(farmShopItem);
				}
				else
				{
					farmView.SetupFarm(_spritesContainer, null);
				}
			}
		}

		private void ShowPremShopDialog()
		{
			FindObjectOfType<BitcoinDialogContainer>().ShowPremPurchaseDialog().Setup(OnPremBuyClicked);
		}

		private void ShowShopListDialog()
		{
			// Only unlocked farm types are listed; the buy callback finds the slot view by
			// reference so the bought slot can be cleared.
			FindObjectOfType<BitcoinDialogContainer>()
				.ShowShopListDialog(new List<object>(_farmShopItems.Where(item =>
						InventoryUtils.IsFarmUnlocked(item.Farm.FarmType)
				)),
					(dialog, item) =>
					{
						var farmView = GetFarmView(item);
						OnBuyClicked(farmView, dialog, item);
					}, (dialog, item) => { OnPremBuyClicked(dialog, item); });
		}

		private void ShowResetRedeemTimeDialog()
		{
			FindObjectOfType<BitcoinDialogContainer>()
				.ShowTwoButtonsDialog("shop_reset_redeem_time_dialog_title", "shop_reset_redeem_time_dialog_message", () =>
				{
					// The slots are refreshed only from the video callback, and then with forced
					// set, so every timed slot gets a new farm type regardless of its interval.
					FindObjectOfType<AdsHelper>().PlayVideo(
						() =>
						{
							ShopUtils.UpdateSlots(ShopUtils.GetUnlockedFarmTypes(), ShopUtils.GetLockedFarmTypes(), true);
							SetupFarms();
						});
				});
		}

		private void OnFarmViewClick(ShopFarmView view, FarmShopItem farmShopItem)
		{
			// An unlocked farm opens a purchase confirmation; a locked one shows a one-button
			// notice with the catalog price as its message argument.
			if (InventoryUtils.IsFarmUnlocked(farmShopItem.Farm.FarmType) && farmShopItem.Farm != null)
			{
				FindObjectOfType<BitcoinDialogContainer>().ShowShopConfirmDialog(farmShopItem, (dialog, item) =>
				{
					OnBuyClicked(view, dialog, item);
				}, (dialog, item) =>
				{
					OnPremBuyClicked(dialog, item);
				});
				
				StaticContainer.SoundPlayer.PlaySound("07_click");
			}
			else if (farmShopItem.Farm != null)
			{
				FindObjectOfType<DialogsContainer>()
					.ShowOneButtonDialog(
						"shop_locked_dialog_title",
						new object[0],
						"shop_locked_dialog_message",
						new object[] {FarmTypeItem.Items[farmShopItem.Farm.FarmType].Price.Value});
			}
		}

		private void OnBuyClicked(ShopFarmView farmView, Dialog dialog, FarmShopItem farmShopItem)
		{
			// Money is compared with >=, so a player holding exactly the price can buy. The steps
			// run in order: deduct money, add the farm to the inventory, clear the view, drop the
			// offer and record the purchase time for the slot.
			if (farmShopItem == null) return;

			if (CurrencyUtils.GetMoneyCount() >= farmShopItem.Price)
			{
				CurrencyUtils.AddMoneyCount(-farmShopItem.Price);
				InventoryUtils.AddFarm(farmShopItem.Farm);

				StaticContainer.SoundPlayer.PlaySound("18_money_spend");
				Messenger.Broadcast("MessengerKeys_money_count_changed");

				farmView.SetupFarm(_spritesContainer, null);
				
				_farmShopItems.Remove(farmShopItem);
				ShopUtils.OnFarmPurchased(farmView.ShopSlot);

				dialog.Hide();
				Debug.Log("[ShopScene] OnBuyClicked : purchased");

				FindObjectOfType<Tasks.TaskController>().OnFarmPurchased(farmShopItem.Farm.FarmType);
			}
			else
			{
				FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
			}
		}

		private void OnPremBuyClicked(Dialog dialog, PremShop.PremPurchaseItem premPurchaseItem)
		{
			// An empty or null error string counts as success; only then is the dialog hidden and
			// the completion dialog shown.
			StaticContainer.PremPurchaseHelper.MakePurchase(premPurchaseItem.Sku, (error) =>
			{
				if (string.IsNullOrEmpty(error))
				{
					dialog.Hide();
					FindObjectOfType<BitcoinDialogContainer>().ShowPremPurchaseCompletedDialog(premPurchaseItem);
				}
				else
				{
					FindObjectOfType<BitcoinDialogContainer>().ShowToast("error_format_string", error);
				}
			});
		}

		private ShopFarmView GetFarmView(FarmShopItem farmShopItem)
		{
			// Matches by reference, so it finds only the view that received this exact item in
			// SetupFarms; otherwise it returns null.
			foreach (var farmView in _farmViews)
			{
				if (farmView.FarmShopItem == farmShopItem)
				{
					return farmView;
				}
			}

			return null;
		}
	}
}
