/*
 * Holds a saved farm whose guarded fields each have a hash column. Setters write the value and its
 * hash together. Getters run the base CheckValue first, so an edited non-zero value is reset, the
 * row saved and an exception thrown instead of the value being returned. GetTimeInWork combines
 * the farm's type data with its working money and start time to give the total worked ticks.
 */
using System;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    /// <summary>
    /// Stored row: a farm the player owns. A start time of 0 means the farm is not running.
    /// </summary>
    public class InventoryFarm : HashedRecord
    {
        /// <summary>
        /// Every hash in this row is keyed by this Id, so Id must be set before any setter runs; a
        /// hash made under another Id fails its next check.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public FarmType FarmType { get; set; }
        public string FarmTypeHash { get; set; }

        public long WorkingMoneyLeft { get; set; }
        public string WorkingMoneyLeftHash { get; set; }

        public Currency Currency { get; set; }
        public string CurrencyHash { get; set; }

        public long Price { get; set; }
        public string PriceHash { get; set; }

        public long StartTime { get; set; }
        public string StartTimeHash { get; set; }

        public bool NormalDuration { get; set; }
        public string NormalDurationHash { get; set; }

        /// <summary>
        /// Not guarded.
        /// </summary>
        public long MoneyEarned { get; set; }

        public FarmType GetFarmType()
        {
            // Enums are hashed as their int value; None is 0, so it is never checked, and it is
            // also what a reset falls back to.
            CheckValue((int) FarmType, FarmTypeHash, () => FarmType = FarmType.None);
            return FarmType;
        }

        public void SetFarmType(FarmType farmType)
        {
            FarmType = farmType;
            FarmTypeHash = GetHash((int) FarmType);
        }

        public long GetWorkingMoneyLeft()
        {
            CheckValue(WorkingMoneyLeft, WorkingMoneyLeftHash, () => WorkingMoneyLeft = 0);
            return WorkingMoneyLeft;
        }

        public void SetWorkingMoneyLeft(long workingMoneyLeft)
        {
            WorkingMoneyLeft = workingMoneyLeft;
            WorkingMoneyLeftHash = GetHash(WorkingMoneyLeft);
        }

        /// <summary>
        /// Adds delta (usually negative) and returns the new value, which never goes below 0.
        /// </summary>
        public long AddWorkingMoneyLeft(long delta)
        {
            // Clamped at 0: with 300 left and a delta of -500, the farm stores 0, not -200.
            long workingMoneyLeft = Math.Max(0, GetWorkingMoneyLeft() + delta);
            SetWorkingMoneyLeft(workingMoneyLeft);
            return workingMoneyLeft;
        }

        public Currency GetCurrency()
        {
            CheckValue((int) Currency, CurrencyHash, () => Currency = Currency.None);
            return Currency;
        }

        public void SetCurrency(Currency currency)
        {
            Currency = currency;
            CurrencyHash = GetHash((int) Currency);
        }

        public long GetPrice()
        {
            CheckValue(Price, PriceHash, () => Price = 0);
            return Price;
        }

        public void SetPrice(long price)
        {
            Price = price;
            PriceHash = GetHash(Price);
        }

        public long GetStartTime()
        {
            CheckValue(StartTime, StartTimeHash, () => StartTime = 0);
            return StartTime;
        }

        public void SetStartTime(long startTime)
        {
            StartTime = startTime;
            StartTimeHash = GetHash(StartTime);
        }

        public bool IsNormalDuration()
        {
            // The bool is hashed as 1 or 0, so false is never checked.
            CheckValue(NormalDuration ? 1 : 0, NormalDurationHash, () => NormalDuration = false);
            return NormalDuration;
        }

        public void SetNormalDuration(bool normalDuration)
        {
            NormalDuration = normalDuration;
            NormalDurationHash = GetHash(NormalDuration ? 1 : 0);
        }

        public bool IsWorking()
        {
            // A start time of 0, set by StopMine or by a corruption reset, reads as idle.
            return GetStartTime() > 0;
        }

        /// <summary>
        /// Game ticks the farm has worked: its spent working money converted to time at its type's
        /// rate (WorkingTime per WorkingMoney), plus the current run while it is working.
        /// </summary>
        public long GetTimeInWork(long gameTime)
        {
            // A type that reads back as None has no entry in Items, so this lookup throws.
            var item = FarmTypeItem.Items[GetFarmType()];
            long workingMoney = item.WorkingMoney.Value;
            long spentMoney = Math.Max(0, workingMoney - GetWorkingMoneyLeft());
            // Multiplies before dividing, in decimal, so small spends aren't lost to integer
            // division; e.g. a Type1 farm (2000 working money, 40 game hours) with 1500 left has
            // spent 500, giving 10 game hours.
            long timeInWork = (long) ((decimal) spentMoney * item.WorkingTime.Value / workingMoney);
            long startTime = GetStartTime();
            if (startTime > 0)
            {
                // Clamped so a game time earlier than the start adds nothing.
                timeInWork += Math.Max(0, gameTime - startTime);
            }
            return timeInWork;
        }

        protected override int GetHashKey()
        {
            return Id;
        }

        protected override void SaveRecord()
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(this);
        }
    }
}
