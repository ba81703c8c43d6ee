/*
 * Lists the farms placed in saved slots, either home slots 1 to 9 or storage slots above 9, as
 * rows of a ListView. It acts as that list's adapter and as the callback of each row. Row actions
 * such as on, off, currency change and repair are passed to the owner's ICallback, and afterwards
 * only the changed row is redrawn. SetCallback must be called before any row action is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Stats
{
	public class StatsDialog : Dialog, ListView.IListAdapter, StatsView.ICallback
	{
		#region Unity Inspector

		[SerializeField] private ListView _listView;

		#endregion

		public interface ICallback
		{
			void SetFarmOn(InventoryFarm farm, bool on);
			void SetFarmCurrency(InventoryFarm farm, Currency currency);
		}

		public enum Type
		{
			Home,
			Storage,
		}
		
		/// <summary>
		/// Pairs of saved slot number and farm, sorted by slot, with one pair for each list row.
		/// </summary>
		private List<Tuple<int, InventoryFarm>> _slotFarms = new List<Tuple<int, InventoryFarm>>();

		private FarmSpritesContainer _farmSpritesContainer;
		private CurrencySpritesContainer _currencySpritesContainer;

		private ICallback _callback;

		private Type _type;

		private void Awake()
		{
			_farmSpritesContainer = FindObjectOfType<FarmSpritesContainer>();
			_currencySpritesContainer = FindObjectOfType<CurrencySpritesContainer>();
		}

		public void Setup(Type type)
		{
			_type = type;
			
			var slots = BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates();
			var allFarms = InventoryUtils.GetAllFarms().ToList();

			_slotFarms = new List<Tuple<int, InventoryFarm>>();
			foreach (FarmSlotState slotState in slots)
			{
				// Slots with no farm (FarmId 0) or slot number 0 are skipped.
				if (slotState.FarmId > 0 && slotState.Slot > 0)
				{
					if (type == Type.Home && slotState.Slot <= 9
						|| type == Type.Storage && slotState.Slot > 9)
					{
						// First throws if a slot's FarmId matches no inventory farm, so every
						// placed farm must exist in the inventory.
						_slotFarms.Add(new Tuple<int, InventoryFarm>(slotState.Slot,
							allFarms.First(farm => farm.Id == slotState.FarmId)));
					}
				}
			}

			_slotFarms.Sort((t1, t2) => { return t1.Item1 - t2.Item1; });

			_listView.OnItemsChanged();
		}

		#region Overrides of Dialog

		protected override void Start()
		{
			base.Start();
			_listView.SetAdapter(this);
		}

		#endregion

		public void SetCallback(ICallback callback)
		{
			_callback = callback;
		}

		#region Implementation of IListAdapter

		public int GetItemsCount()
		{
			return _slotFarms.Count;
		}

		public void SetupView(int i, GameObject itemObject)
		{
			var statsView = itemObject.GetComponent<StatsView>();
			statsView.SetupSprites(_farmSpritesContainer, _currencySpritesContainer);
			var slot = _slotFarms[i].Item1;
			// Storage slots are numbered from 1 again on screen: slot 12 is shown as 3.
			statsView.SetupData(slot <= 9 ? slot : slot - 9, _slotFarms[i].Item2, this);
		}
		#endregion

		#region Implementation of ICallback

		public void OnOnClicked(StatsView statsView, InventoryFarm farm)
		{
			_callback.SetFarmOn(farm, true);
			// The row is found by farm reference, so its index matches the order after sorting.
			_listView.OnItemChanged(_slotFarms.FindIndex(t => t.Item2 == farm));
		}

		public void OnOffClicked(StatsView statsView, InventoryFarm farm)
		{
			_callback.SetFarmOn(farm, false);
			_listView.OnItemChanged(_slotFarms.FindIndex(t => t.Item2 == farm));
		}

		public void OnCurrencyClicked(StatsView statsView, InventoryFarm farm, Currency currency)
		{
			// Choosing the currency already in use does nothing and is not reported to the task
			// controller.
			if (farm.GetCurrency() != currency)
			{
				_callback.SetFarmCurrency(farm, currency);
				_listView.OnItemChanged(_slotFarms.FindIndex(t => t.Item2 == farm));
				FindObjectOfType<TaskController>().OnCurrencyChanged(currency);
			}
		}

		public void OnRepairClicked(StatsView statsView, InventoryFarm farm)
		{
			FindObjectOfType<BitcoinDialogContainer>()
				.ShowTwoButtonsDialog("stats_dialog_repair_confirm_title", new object[0],
					"stats_dialog_repair_confirm_message", new object[] {InventoryUtils.GetRepairPrice(farm)},
					() =>
					{
						// The price is read again on confirmation, so the charge matches the state
						// at that moment and not the amount shown in the message.
						var repairPrice = InventoryUtils.GetRepairPrice(farm);
						if (CurrencyUtils.GetMoneyCount() >= repairPrice)
						{
							CurrencyUtils.AddMoneyCount(-repairPrice);
							
							var workingMoney = InventoryUtils.GetFarmRepairWorkingMoney(farm);
							
							// A running farm is stopped and started again before its working money
							// is reset, so mining restarts with the game timer.
							if (farm.IsWorking())
							{
								FarmUtils.StopMine(farm);
								FarmUtils.StartMine(farm, BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());
							}
							farm.SetWorkingMoneyLeft(workingMoney);
							BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
							_callback.SetFarmOn(farm, true);
							_listView.OnItemChanged(_slotFarms.FindIndex(t => t.Item2 == farm));
							StaticContainer.SoundPlayer.PlaySound("21_repair_sound");
							Debug.Log("[StatsDialog] OnRepairClicked : repired");
						}
						else
						{
							FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
						}
					});
		}

		#endregion
	}
}
