/*
 * Keeps the total power draw of farms in Home and Storage slots and meters elapsed game time into
 * used energy on the ElectricityUtils counters. Farm events change the draw for each slot.
 * OnLoadingCompleted reads the stored metering times and meters once. OnUpdate then meters again
 * after each 2.5 seconds of frame time. Clear resets draws and slots but not the metering times.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class FarmElectricityHelper
    {
        /// <summary>
        /// Home and Storage draw totals are sums of each farm's PowerConsumptionMicroW.
        /// </summary>
        private long _homeElectricityConsuming;
        private long _homeElectricityUpdateTime;
        private long _storageElectricityConsuming;
        private long _storageElectricityUpdateTime;
        
        private float _electricityUpdateTimer;

        /// <summary>
        /// Holds the slots whose draw is currently included in a total.
        /// </summary>
        private readonly HashSet<int> _drawingSlots = new HashSet<int>();
        
        public void Clear()
        {
            _homeElectricityConsuming = 0;
            _storageElectricityConsuming = 0;
            _drawingSlots.Clear();
        }

        /// <summary>
        /// Loading, adding and switching on all add the rig's draw; removing and switching off
        /// subtract it. A slot's draw counts at most once, so a farm switched off and then removed
        /// is not subtracted twice.
        /// </summary>
        public void OnFarmLoaded(int slot, FarmTypeItem farmTypeItem)
        {
            ChangeElectricityUsage(slot, true, farmTypeItem);
        }

        public void OnFarmRemoved(int slot, FarmTypeItem farmTypeItem)
        {
            ChangeElectricityUsage(slot, false, farmTypeItem);
        }
        
        public void OnFarmAdded(int slot, FarmTypeItem farmTypeItem)
        {
            ChangeElectricityUsage(slot, true, farmTypeItem);
        }

        public void OnFarmSwitchedOff(int slot, FarmTypeItem farmTypeItem)
        {
            ChangeElectricityUsage(slot, false, farmTypeItem);
        }
        
        public void OnFarmSwitchedOn(int slot, FarmTypeItem farmTypeItem)
        {
            ChangeElectricityUsage(slot, true, farmTypeItem);
        }

        public void OnLoadingCompleted()
        {
            _homeElectricityUpdateTime = ElectricityUtils.GetUpdateTime(ElectricityUtils.CounterType.Home);
            _storageElectricityUpdateTime = ElectricityUtils.GetUpdateTime(ElectricityUtils.CounterType.Storage);
            UpdateElectricityUsage();
        }

        private void ChangeElectricityUsage(int slot, bool sign, FarmTypeItem farmTypeItem)
        {
            // HashSet.Add returns false for a slot already present and Remove returns false for
            // one that is absent, so a change that would not alter the slot's state leaves the
            // totals alone.
            if (farmTypeItem == null || !(sign ? _drawingSlots.Add(slot) : _drawingSlots.Remove(slot)))
            {
                return;
            }
            // FarmUtils.IsHome decides which meter's total the slot feeds.
            if (FarmUtils.IsHome(slot))
            {
                _homeElectricityConsuming += farmTypeItem.PowerConsumptionMicroW.Value * (sign ? 1 : -1);
            }
            else
            {
                _storageElectricityConsuming += farmTypeItem.PowerConsumptionMicroW.Value * (sign ? 1 : -1);
            }
        }

        public void OnUpdate()
        {
            // The timer adds up frame time and is reset by every metering pass, including the one
            // run from OnLoadingCompleted.
            if ((_electricityUpdateTimer += Time.deltaTime) > 2.5f)
            {
                UpdateElectricityUsage();
            }
        }

        private void UpdateElectricityUsage()
        {
            long nowGameTime = BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer();
            if (UpdateElectricityUsage(
                nowGameTime, _homeElectricityUpdateTime, _homeElectricityConsuming, ElectricityUtils.CounterType.Home))
            {
                _homeElectricityUpdateTime = nowGameTime;
            }

            if (UpdateElectricityUsage(
                nowGameTime, _storageElectricityUpdateTime, _storageElectricityConsuming, ElectricityUtils.CounterType.Storage))
            {
                _storageElectricityUpdateTime = nowGameTime;
            }
            _electricityUpdateTimer = 0;
        }

        private bool UpdateElectricityUsage(
            long nowGameTime, long updateTime, long electricityConsumption, ElectricityUtils.CounterType counterType)
        {
            long gameTimeInterval = nowGameTime - updateTime;
            // The energy is the interval divided by 36,000,000,000, times the draw, truncated to a
            // long. An interval of 36,000,000,000 at a draw of 5,000,000 adds 5,000,000.
            long electricity = (long)(((double)gameTimeInterval / 36000000000) * electricityConsumption);
            // When the result truncates to zero, the update time stays put, so short intervals add
            // up instead of being lost; with no draw there is nothing to add up, so time moves on.
            if (electricity > 0 || electricityConsumption == 0)
            {
                ElectricityUtils.AddUsedCount (counterType, electricity);
                ElectricityUtils.SetUpdateTime(counterType, nowGameTime);
                return true;
            }
            return false;
        }
    }
}
