/*
 * Runs mining farms placed in numbered slots. It builds one FarmingSlotData per slot from the
 * saved slot state and inventory, and moves each one's progress forward against the FarmTimeKeeper
 * game clock, paying out currency when cycles finish. Update refreshes a few slots per frame in
 * rotation, and a scene load rebinds the FarmViewsController and redraws every slot. Slot data
 * reports back through IFarmViewUpdater, which this controller implements by forwarding to the
 * views, if any, and by telling the electricity helper when a farm stops. Placing, selling,
 * switching and changing currency update the saved state, the slot data, the electricity load and
 * the views in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.App.Storage;
using Branovia.BitcoinDealer.App.Stores;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class FarmsController : MonoBehaviour, StatsDialog.ICallback, FarmsController.FarmingSlotData.IFarmViewUpdater, InventoryDialog.ICallback
    {
        /// <summary>
        /// Per-slot state: the slot record, the farm placed there, its farm type and the currency
        /// it mines. It turns game time into progress and payouts.
        /// </summary>
        private class FarmingSlotData
        {
            /// <summary>
            /// The progress bar spans Duration * FarmingCount ticks, and payouts come in multiples
            /// of this count.
            /// </summary>
            private const long FarmingCount = 10;

            private readonly IFarmViewUpdater _viewUpdater;

            private readonly FarmSlotState _slotState;
            private CurrencyItem _currencyItem;
            private InventoryFarm _inventoryFarm;

            private FarmTypeItem _farmTypeItem;


            public FarmingSlotData(IFarmViewUpdater viewUpdater, FarmSlotState slotState, InventoryFarm inventoryFarm)
            {
                _viewUpdater = viewUpdater;
                _slotState = slotState;
                _inventoryFarm = inventoryFarm;

                if (_inventoryFarm != null)
                {
                    _farmTypeItem = FarmTypeItem.Items[inventoryFarm.FarmType];
                    _currencyItem = CurrencyItem.Items[inventoryFarm.Currency];
                }
                else
                {
                    _farmTypeItem = null;
                    _currencyItem = null;
                }

                // A farm with currency 0 defaults in memory to the first currency listed for its
                // farm type.
                if (_inventoryFarm != null && _inventoryFarm.Currency == 0)
                {
                    SetCurrency(CurrencyItem.Items[_farmTypeItem.CurrencyData.First().Currency]);
                }
            }

            /// <summary>
            /// Currency is left unchanged here; callers that swap farms also call SetCurrency.
            /// </summary>
            public void SetInventoryFarm(InventoryFarm inventoryFarm)
            {
                _inventoryFarm = inventoryFarm;
                if (_inventoryFarm != null)
                {
                    _farmTypeItem = FarmTypeItem.Items[inventoryFarm.FarmType];
                }
                else
                {
                    _farmTypeItem = null;
                }
            }

            public void SetCurrency(CurrencyItem currencyItem)
            {
                _currencyItem = currencyItem;
            }

            /// <summary>
            /// Works only when a currency and farm are set and working money remains. A start time
            /// of 0 means the farm is not mining and shows empty. Otherwise the elapsed game time
            /// since the start is measured against one full bar, and once it reaches a whole bar,
            /// finished bars are paid out.
            /// </summary>
            public void UpdateProgress(long nowGameTime)
            {
                if (_currencyItem != null && _inventoryFarm != null && _inventoryFarm.GetWorkingMoneyLeft() > 0)
                {
                    long farmStart = _inventoryFarm.GetStartTime();

                    if (farmStart > 0)
                    {
                        long startGameTime = nowGameTime - farmStart;

                        float progress = Mathf.Clamp01((float) ((double) startGameTime / (Duration * FarmingCount)));
                        if (progress < 1)
                        {
                            _viewUpdater.SetSlotProgress(Slot, progress, CoinFillingSpeed / FarmingCount);
                        }
                        else
                        {
                            long curRate = BitcoinStaticContainer.GameOptions.GetCurrentRealRate(_currencyItem.Type);
                            long currChange =
                                CurrencyUtils.GetCurrencyForMoney(_currencyItem.Type, curRate,
                                    _inventoryFarm.GetWorkingMoneyLeft());

                            // Pays whole bars, capped at one bar beyond what the remaining money
                            // buys. Example with Duration D: 25D elapsed and currChange 15 gives
                            // min(2, 2) * 10 = 20 units.
                            long addingCurrency = Math.Min(startGameTime / (Duration * FarmingCount),
                                currChange / FarmingCount + 1) * FarmingCount;

                            CurrencyUtils.AddCurrencyCount(_currencyItem, addingCurrency);

                            long moneyEarned = CurrencyUtils.GetMoneyForCurrency(_currencyItem.Type, curRate,
                                addingCurrency);
                            _inventoryFarm.MoneyEarned += moneyEarned;

                            // If the payout used up the working money, start time 0 stops mining.
                            // Otherwise the new start keeps the leftover part of a bar, 5D in the
                            // example, so that time is not lost.
                            long workingMoneyLeft = _inventoryFarm.AddWorkingMoneyLeft(-moneyEarned);
                            if(workingMoneyLeft > 0)
                            {
                                long remainder = startGameTime % (Duration * FarmingCount);
                                long newStartTime = nowGameTime - remainder;
                                _inventoryFarm.SetStartTime(newStartTime);
                            }
                            else
                            {
                                _inventoryFarm.SetStartTime(0);
                            }

                            InventoryUtils.SaveFarm(_inventoryFarm);
                            // Home slots count toward GuyRoom and all others toward Highway.
                            FarmUtils.AddFarmedMoneyCount(FarmUtils.IsHome(Slot) ? Location.GuyRoom : Location.Highway, moneyEarned);
                            FarmUtils.AddFarmedCount(FarmUtils.IsHome(Slot) ? Location.GuyRoom : Location.Highway, _currencyItem.Type, addingCurrency);

                            Messenger.Broadcast("MessengerKeys_currency_count_changed");
                            Messenger.Broadcast("MessengerKeys_farmed_currency_count_changed");

                            // Progress is clamped to 1 here, so the bar is reset to 0.
                            _viewUpdater.SetSlotProgress(Slot, progress % 1, CoinFillingSpeed / FarmingCount);
                            _viewUpdater.ShowFlyingCoin(Slot, _inventoryFarm.Currency);
                        }
                    }
                    else
                    {
                        _viewUpdater.SetSlotProgress(Slot, 0, 0);
                    }
                }
                else
                {
                    // No currency, no farm or no money left shows idle and reports not working,
                    // which also takes the farm off the electricity helper.
                    _viewUpdater.SetSlotProgress(Slot, 0, 0);
                    _viewUpdater.SetFarmWorking(Slot, false);
                }
            }

            public int Slot => _slotState.Slot;

            public FarmSlotState SlotState => _slotState;

            public CurrencyItem CurrencyItem => _currencyItem;

            public Currency Currency => _currencyItem?.Type ?? Currency.None;

            public InventoryFarm InventoryFarm => _inventoryFarm;

            public FarmTypeItem FarmTypeItem => _farmTypeItem;

            /// <summary>
            /// Reads both farm type and currency; UpdateProgress reaches it only after checking
            /// that they are set.
            /// </summary>
            public long Duration => _farmTypeItem.GetDuration(CurrencyItem.Type);

            /// <summary>
            /// 10,000,000 ticks is one second, so this is the part of one Duration passed per
            /// second at full rate. A 5 s Duration gives 0.2, and 0.02 of the bar after dividing by
            /// FarmingCount.
            /// </summary>
            public float CoinFillingSpeed => (float) (10000000.0 / Duration);

            public interface IFarmViewUpdater
            {
                void SetSlotProgress(int slot, float progress, float coinFillingSpeed);

                void SetFarmWorking(int slot, bool working);

                void ShowFlyingCoin(int slot, Currency currency);
            }
        }

        /// <summary>
        /// Keyed by slot number, 1 up to the slot count, as LoadData fills it.
        /// </summary>
        private readonly Dictionary<int, FarmingSlotData> _slotDatas = new Dictionary<int, FarmingSlotData>();

        private FarmViewsController _viewsController;

        /// <summary>
        /// Rotating position for Update, from 0 up to the slot count; 0 updates nothing.
        /// </summary>
        private int _slotUpdateIndex;
        private int _slotUpdatesPerCycle;

        private FarmElectricityHelper _electricityHelper;


        private void OnEnable()
        {
            // A redundant container neither creates the electricity helper nor subscribes to scene
            // events.
            if (GetComponent<StaticContainer>().Redundant)
            {
                return;
            }

            _electricityHelper = new FarmElectricityHelper();

            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        private void Start()
        {
            LoadData();
            UpdateFarmViews();
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        private void OnSceneUnloaded(Scene scene)
        {
            _viewsController = null;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Views exist only in scenes that have a FarmViewsController; while it is null, view
            // calls are skipped.
            _viewsController = FindObjectOfType<FarmViewsController>();
            UpdateFarmViews();
        }

        public void Restart()
        {
            Clear();
            LoadData();
            UpdateFarmViews();
        }

        private void Clear()
        {
            _slotDatas.Clear();
            _slotUpdateIndex = 0;
            _slotUpdatesPerCycle = 0;

            _electricityHelper.Clear();
        }

        private void LoadData()
        {
            // Example: with 3 storage farms, slots 1 to 22 are loaded.
            int slotsCount = 19 + StorageUtils.GetStorageFarmsCount();
            for (int slot = 1; slot < slotsCount + 1; slot++)
            {
                FarmSlotState slotState = BitcoinStaticContainer.BitcoinDataHelper.GetSlotState(slot);

                InventoryFarm inventoryFarm = InventoryUtils.GetFarm(slotState.GetFarmId());

                FarmingSlotData data = new FarmingSlotData(this, slotState, inventoryFarm);

                _slotDatas[slot] = data;

                // Only a working farm draws; a switched-off one is added when switched on.
                _electricityHelper.OnFarmLoaded(slot, inventoryFarm != null && inventoryFarm.IsWorking() ? data.FarmTypeItem : null);
            }

            _electricityHelper.OnLoadingCompleted();


            // Example: 22 slots give 0, raised to 1; 90 give 3; 200 or more give 5.
            _slotUpdatesPerCycle = MathA.Clamp(_slotDatas.Count / 30, 1, 5);
        }

        /// <summary>
        /// Redraws every slot and brings its progress up to date, but only while views are bound.
        /// </summary>
        public void UpdateFarmViews()
        {
            if (_viewsController == null)
            {
                return;
            }

            long gameTimer = BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer();

            foreach (FarmingSlotData farmingData in _slotDatas.Values)
            {
                _viewsController.SetFarm(farmingData.Slot, farmingData.InventoryFarm, farmingData.Currency);
                farmingData.UpdateProgress(gameTimer);
            }
        }

        public InventoryFarm GetFarm(int slot)
        {
            return _slotDatas[slot].InventoryFarm;
        }

        private void Update()
        {
            long gameTimer = BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer();

            if (_slotDatas.Count > 0)
            {
                for (int i = 0; i < _slotUpdatesPerCycle; i++)
                {
                    // The index wraps over Count + 1 values, so with 22 slots each slot is
                    // refreshed once per 23 steps, and step 0 is idle.
                    _slotUpdateIndex = (_slotUpdateIndex + 1) % (_slotDatas.Count + 1);
                    if (_slotUpdateIndex > 0)
                    {
                        _slotDatas[_slotUpdateIndex].UpdateProgress(gameTimer);
                    }
                }
            }

            _electricityHelper.OnUpdate();
        }

        /// <summary>
        /// The old farm type is removed from the electricity load before the swap and the new one
        /// added after it. FarmUtils receives the new farm together with the farm the slot held
        /// before.
        /// </summary>
        public void SetFarmToSlot(int slot, InventoryFarm farm)
        {
            FarmingSlotData data = _slotDatas[slot];

            if (data.FarmTypeItem != null)
            {
                _electricityHelper.OnFarmRemoved(data.Slot, data.FarmTypeItem);
            }


            FarmUtils.SetSlotFarm(data.SlotState, farm, InventoryUtils.GetFarm(data.SlotState.FarmId));

            data.SetInventoryFarm(farm);
            data.SetCurrency(farm != null ? CurrencyItem.Items[farm.Currency] : null);

            if (data.FarmTypeItem != null)
            {
                _electricityHelper.OnFarmAdded(data.Slot, data.FarmTypeItem);
            }

            // Refreshes progress right away so the new farm's working state reaches the view.
            data.UpdateProgress(BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());

            if (farm != null)
            {
                FindObjectOfType<TaskController>().OnFarmApplied(farm.FarmType);
            }

            _viewsController?.SetFarm(data.Slot, farm, data.Currency);
        }

        public void OnSellFarm(InventoryFarm farm)
        {
            // Matched by reference; a farm in no slot leaves everything unchanged.
            FarmingSlotData data = _slotDatas.Values.FirstOrDefault(slotData => slotData.InventoryFarm == farm);
            if (data != null)
            {
                SetFarmToSlot(data.Slot, null);
            }
        }

        public void SetFarmOn(InventoryFarm farm, bool on)
        {
            // Acts only on a real change of state: switching on needs working money left, and
            // switching off needs the farm to be working. First throws if the farm is in no slot.
            if (on && !farm.IsWorking() && farm.GetWorkingMoneyLeft() > 0)
            {
                FarmUtils.StartMine(farm, BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());

                var farmData = _slotDatas.Values.First(data => data.InventoryFarm == farm);

                farmData.UpdateProgress(BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());

                _electricityHelper.OnFarmSwitchedOn(farmData.Slot, farmData.FarmTypeItem);
                SetFarmWorking(farmData.Slot, true);
            }
            else if (!on && farm.IsWorking())
            {
                FarmUtils.StopMine(farm);

                var farmData = _slotDatas.Values.First(data => data.InventoryFarm == farm);

                farmData.UpdateProgress(BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());

                _electricityHelper.OnFarmSwitchedOff(farmData.Slot, farmData.FarmTypeItem);
                SetFarmWorking(farmData.Slot, false);
            }
        }

        /// <summary>
        /// Saves the new currency, updates the slot in memory, then redraws it with the new
        /// Duration.
        /// </summary>
        public void SetFarmCurrency(InventoryFarm farm, Currency currency)
        {
            FarmUtils.SetFarmCurrency(farm, currency);

            FarmingSlotData farmingData = _slotDatas.Values.First(data => data.InventoryFarm == farm);

            farmingData.SetCurrency(CurrencyItem.Items[currency]);
            farmingData.UpdateProgress(BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());

            _viewsController?.SetFarm(farmingData.Slot, farm, farmingData.Currency);
        }

        public void SetSlotProgress(int slot, float progress, float coinFillingSpeed)
        {
            _viewsController?.SetSlotProgress(slot, progress, coinFillingSpeed);
        }

        public void SetFarmWorking(int slot, bool working)
        {
            // A farm stopped by spending its working money draws no more power.
            if (!working)
            {
                _electricityHelper.OnFarmSwitchedOff(slot, _slotDatas[slot].FarmTypeItem);
            }
            _viewsController?.SetFarmWorking(slot, working);
        }

        public void ShowFlyingCoin(int slot, Currency currency)
        {
            _viewsController?.ShowFlyingCoin(slot, currency);
        }
    }
}
