using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Farming
{
    /// <summary>
    /// Routes the farms' updates to the FarmView that currently shows each slot.
    /// </summary>
    public class FarmViewsController : MonoBehaviour
    {
        private readonly List<FarmView> _views = new List<FarmView>();
        private readonly Dictionary<int, FarmView> _viewsBySlot = new Dictionary<int, FarmView>();

        private void Awake()
        {
            ReloadViews();
        }

        /// <summary>
        /// Collects the active farm views of the scene, then binds them by slot.
        /// </summary>
        public void ReloadViews()
        {
            _views.Clear();
            _views.AddRange(FindObjectsOfType<FarmView>());
            RebindViews();
        }

        /// <summary>
        /// Maps the known views by their current slot; views with no slot (0 or less) are skipped.
        /// </summary>
        public void RebindViews()
        {
            _viewsBySlot.Clear();
            foreach (var view in _views)
            {
                if (view != null && view.Slot > 0)
                {
                    _viewsBySlot[view.Slot] = view;
                }
            }
        }

        public void SetFarm(int slot, InventoryFarm farm, Currency currency)
        {
            if (_viewsBySlot.TryGetValue(slot, out var view))
            {
                view.SetFarm(farm, currency);
            }
        }

        public void SetFarmWorking(int slot, bool working)
        {
            if (_viewsBySlot.TryGetValue(slot, out var view))
            {
                view.SetWorking(working);
            }
        }

        public void SetSlotProgress(int slot, float progress, float coinFillingSpeed)
        {
            if (_viewsBySlot.TryGetValue(slot, out var view))
            {
                view.SetProgress(progress, coinFillingSpeed);
            }
        }

        public void ShowFlyingCoin(int slot, Currency currency)
        {
            if (_viewsBySlot.TryGetValue(slot, out var view))
            {
                view.ShowFlyingCoin(currency);
            }
        }
    }
}
