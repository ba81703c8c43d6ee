/*
 * Checks the save helper against its SQL tables across relaunches, which restart the game on the
 * same save folder. Each record type round-trips, and new ids continue after the highest saved
 * one. An exported snapshot re-imports with ids counted again, and each versioned migration
 * applies its change when its flag is cleared. Rate history is trimmed, and guarded values edited
 * in the database throw once and then read as zero. Execute edits rows directly through the
 * scene's SimpleSQLManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Bookmaker;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Office;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.FleaMarket;
using Branovia.BitcoinDealer.Library.Data;
using SimpleSQL;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class SavedDataTests : GameTest
    {
        private static BitcoinDataHelper Data => BitcoinStaticContainer.BitcoinDataHelper;

        private static void Execute(string sql) => Find<SimpleSQLManager>().Execute(sql);

        /// <summary>
        /// Saves one record of each type with distinct values n+1 to n+9, so reads can tell types
        /// and batches apart. Returns the ids of the eight records that AssertRead checks.
        /// </summary>
        private static int[] SaveOneOfEach(int n)
        {
            var farm = new InventoryFarm { MoneyEarned = n };
            farm.SetFarmType(FarmType.Type2);
            farm.SetCurrency(Currency.Bitcoin);
            farm.SetPrice(n + 1);
            Data.Save(farm);
            var slot = new FarmSlotState { Slot = 3 };
            slot.SetFarmId(farm.Id);
            Data.Save(slot);
            var order = new OrderData();
            order.SetPrice(n + 2);
            Data.Save(order);
            var package = new Package();
            package.SetDuration(n + 3);
            Data.Save(package);
            var product = new FleaMarketProduct();
            product.SetFarmId(farm.Id);
            product.SetPrice(n + 4);
            Data.Save(product);
            var officeOrder = new OfficeOrderData();
            officeOrder.SetCount(n + 5);
            Data.Save(officeOrder);
            var officePackage = new OfficePackage();
            officePackage.SetCount(n + 6);
            Data.Save(officePackage);
            // The office order slot comes from slot states that already exist after launch and is
            // linked to the new order.
            var orderSlot = Data.GetOfficeOrderSlotStates()[0];
            orderSlot.SetOfficeOrderId(officeOrder.Id);
            Data.Save(orderSlot);
            var request = new OfficeRequest();
            request.SetCount(n + 7);
            Data.Save(request);
            var bet = new Bet { Currency = Currency.Dash, BetType = BetType.Rise };
            bet.SetBetValue(n + 8);
            Data.Save(bet);
            Data.Save(new RateChange { Time = n, Currency = Currency.Monero, Rate = n + 9 });
            Data.Save(new ShopSlotState { Slot = ShopSlot.Top2, FarmType = FarmType.Type4, RedeemTime = n });
            return new[] { farm.Id, order.Id, package.Id, product.Id, officeOrder.Id, officePackage.Id, request.Id, bet.Id };
        }

        private static void AssertRead(int id, int n)
        {
            Assert.Equal(n + 1, Data.GetFarm(id).GetPrice());
            Assert.Equal(n + 2, Data.GetOrderData(id).GetPrice());
            Assert.Equal(n + 3, Data.GetPackage(id).GetDuration());
            Assert.Equal(n + 4, Data.GetFleaMarketProduct(id).GetPrice());
            Assert.Equal(n + 5, Data.GetOfficeOrderData(id).GetCount());
            Assert.Equal(n + 6, Data.GetOfficePackage(id).GetCount());
            Assert.Equal(n + 7, Data.GetOfficeRequest(id).GetCount());
            Assert.Equal(n + 8, Data.GetBet(id).GetBetValue());
        }

        [Fact]
        public void EveryRecordTypeIsSavedAndReadBackByTheNextLaunch()
        {
            Launch();
            // On a fresh save, every table hands out id 1.
            Assert.All(SaveOneOfEach(10), id => Assert.Equal(1, id));
            var saved = Data.GetData();

            Relaunch();

            var loaded = Data.GetData();
            // Every exported table except LongValue must be non-empty and identical after the
            // relaunch.
            foreach (var key in saved.Keys.Where(key => key != typeof(LongValue).FullName))
            {
                Assert.NotEqual("[]", saved[key]);
                Assert.Equal(saved[key], loaded[key]);
            }
            AssertRead(1, 10);
            Assert.Equal(1, Data.GetSlotState(3).GetFarmId());
            // The second batch gets id 2 in every table, continuing after the loaded records.
            Assert.All(SaveOneOfEach(20), id => Assert.Equal(2, id));
        }

        [Fact]
        public void NewRecordTakesTheIdAfterTheHighestSavedOne()
        {
            Launch();
            Data.Save(new InventoryFarm());
            Data.Save(new InventoryFarm());
            // The explicit id 7 is kept, and after the relaunch the next new farm gets 8 rather
            // than 3.
            var farm = new InventoryFarm { Id = 7 };
            farm.SetPrice(5);
            Data.Save(farm);
            Relaunch();

            farm = new InventoryFarm();
            Data.Save(farm);

            Assert.Equal(8, farm.Id);
            Assert.Equal(5, Data.GetFarm(7).GetPrice());
        }

        [Fact]
        public void ImportIntoAClearedHelperRestoresEveryTypeAndRecountsIds()
        {
            Launch();
            SaveOneOfEach(10);
            var exported = Data.GetData();
            SaveOneOfEach(20);

            // Clear empties the helper. ApplyData restores the first snapshot, so the second batch
            // is gone and money is back at its starting 5,000.
            Data.Clear();
            Assert.Empty(Data.GetFarms());
            Data.ApplyData(exported);

            Assert.Equal(exported, Data.GetData());
            Assert.Equal(5000, CurrencyUtils.GetMoneyCount());
            // Ids are counted again from the imported records, so the next batch gets 2 rather
            // than 3.
            Assert.All(SaveOneOfEach(30), id => Assert.Equal(2, id));
            Relaunch();
            AssertRead(1, 10);
            AssertRead(2, 30);
        }

        [Theory]
        [InlineData("000400")]
        [InlineData("000403")]
        [InlineData("000500")]
        public void EachMigrationRunsOnceWhenItsFlagIsUnset(string version)
        {
            Launch();
            var farm = new InventoryFarm();
            farm.SetFarmType(FarmType.Type1);
            farm.SetWorkingMoneyLeft(720000000000);
            Data.Save(farm);
            var listed = new FleaMarketProduct();
            listed.SetFarmId(farm.Id);
            listed.SetPrice(500);
            Data.Save(listed);
            var orphan = new FleaMarketProduct();
            orphan.SetFarmId(99);
            Data.Save(orphan);
            // Clearing one version flag makes the next launch apply that migration, and the flag
            // reads 1 after two relaunches.
            string flag = "BitcoinDataHelper_update_" + version + "_processsed";
            Data.SetLong(flag, 0);

            Relaunch();
            Relaunch();

            Assert.Equal(1, Data.GetLong(flag));
            farm = Data.GetFarm(1);
            // Expected effects per version: 000400 sets working money to 1000 and a start time,
            // and 000403 marks normal duration. 000500 gives the listed product a result price of
            // 700 from its price of 500 and drops the product whose farm 99 does not exist.
            Assert.Equal(version == "000400" ? 1000 : 720000000000, farm.GetWorkingMoneyLeft());
            Assert.Equal(version == "000400", farm.GetStartTime() > 0);
            Assert.Equal(version == "000403", farm.IsNormalDuration());
            Assert.Equal(version == "000500" ? 700 : 0, Data.GetFleaMarketProduct(1).GetResultPrice());
            Assert.Equal(version != "000500", Data.GetFleaMarketProduct(2) != null);
        }

        [Fact]
        public void RateHistoryKeepsTheNewestTenChangesOfACurrencyInFileAndMemory()
        {
            Launch();
            var times = new List<long>();
            // Bitcoin gets 11 changes at times 100 to 1,100 and Ethereum 10 at 50 to 950, so only
            // Bitcoin goes past ten.
            for (int i = 1; i <= 11; i++)
            {
                times.Add(i * 100);
                Data.Save(new RateChange { Time = i * 100, Currency = Currency.Bitcoin, Rate = i });
                if (i <= 10)
                {
                    times.Add(i * 100 - 50);
                    Data.Save(new RateChange { Time = i * 100 - 50, Currency = Currency.Ethereum, Rate = i });
                }
            }

            Relaunch();

            // After the relaunch, the oldest Bitcoin change (time 100) is gone from both the
            // in-memory list, which comes back in time order, and the table.
            times.Remove(100);
            times.Sort();
            Assert.Equal(times, Data.GetRateChanges().Select(change => change.Time));
            Assert.Equal(times, Find<SimpleSQLManager>().QueryAll<RateChange>().Select(change => change.Time).OrderBy(t => t));
        }

        [Fact]
        public void EditedGuardedValueThrowsOnReadAndIsResetAndSaved()
        {
            Launch();
            var bet = new Bet();
            bet.SetBetValue(100);
            Data.Save(bet);
            for (int i = 0; i < 2; i++)
            {
                var farm = new InventoryFarm();
                farm.SetFarmType(FarmType.Type1);
                farm.SetPrice(1000);
                Data.Save(farm);
            }
            // The bet value is changed without its hash, and farm 2 gets farm 1's price hash. Both
            // prices are 1000, yet the copied hash is rejected.
            Execute("UPDATE Bet SET BetValue = 5000");
            Execute("UPDATE InventoryFarm SET PriceHash = (SELECT PriceHash FROM InventoryFarm WHERE Id = 1) WHERE Id = 2");
            Relaunch();

            // First reads after the edit throw. After the next relaunch both read 0, while farm
            // 1's price and farm 2's type are unchanged.
            Assert.Throws<SystemException>(() => Data.GetBet(1).GetBetValue());
            Assert.Throws<SystemException>(() => Data.GetFarm(2).GetPrice());
            Relaunch();

            Assert.Equal(0, Data.GetBet(1).GetBetValue());
            Assert.Equal(0, Data.GetFarm(2).GetPrice());
            Assert.Equal(1000, Data.GetFarm(1).GetPrice());
            Assert.Equal(FarmType.Type1, Data.GetFarm(2).GetFarmType());
        }
    }
}
