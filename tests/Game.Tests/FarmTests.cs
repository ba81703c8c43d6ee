/*
 * Checks farm placement, mining and the slot list in the running game. FarmGameTest adds helpers
 * shared with the electricity tests: Farm creates an inventory farm and can slot it, and Pass
 * makes game time elapse. LaunchWithRates fixes the BTC and ETH rates so mined batches have known
 * dollar values. At $100,000 per BTC, a batch of 10 × 0.00001 BTC is worth $10. That amount moves
 * from the farm's working money into MoneyEarned.
 */
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Storage;
using Branovia.BitcoinDealer.App.Tutorial;
using Branovia.BitcoinDealer.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public abstract class FarmGameTest : GameTest
    {
        /// <summary>Game ticks of one 10-unit Bitcoin batch of a Type1 farm.</summary>
        protected const long BtcCycle = 7200000000;

        protected static FarmsController Farms => BitcoinStaticContainer.FarmsController;

        /// <summary>
        /// Gives the game timer value that farm start times are compared with.
        /// </summary>
        protected static long Now => BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer();

        /// <summary>Home scene with BTC at $100,000 and ETH at $4,000.</summary>
        protected void LaunchWithRates()
        {
            Launch();
            // The two rate changes are saved to the database and loaded by the relaunch that
            // follows.
            BitcoinStaticContainer.BitcoinDataHelper.Save(new RateChange { Time = 1, Currency = Currency.Bitcoin, Rate = 100000 });
            BitcoinStaticContainer.BitcoinDataHelper.Save(new RateChange { Time = 2, Currency = Currency.Ethereum, Rate = 4000 });
            Relaunch(GameScenes.Home);
        }

        /// <summary>
        /// A slot of 0 leaves the farm in the inventory only.
        /// </summary>
        protected static InventoryFarm Farm(FarmType type, int slot = 0)
        {
            var farm = ShopUtils.CreateNewFarm(type);
            InventoryUtils.AddFarm(farm);
            if (slot > 0)
            {
                Farms.SetFarmToSlot(slot, farm);
            }
            return farm;
        }

        /// <summary>Game time passes while the game runs: the keeper's last save moves back.</summary>
        protected static void Pass(long ticks)
        {
            var data = BitcoinStaticContainer.BitcoinDataHelper;
            // Moving the saved update time back by ticks makes the following frames count that
            // much elapsed game time.
            data.SetPrefLong("FarmTimeKeeper_update_time", data.GetPrefLongValue("FarmTimeKeeper_update_time") - ticks);
            EngineHost.RunFrame(6);
            EngineHost.RunFrames(20);
        }

        /// <summary>
        /// Adds the difference, so the balance ends at money whatever it was before.
        /// </summary>
        protected static void SetMoney(long money) => CurrencyUtils.AddMoneyCount(money - CurrencyUtils.GetMoneyCount());

        protected static FarmView View(int slot) => Object.FindObjectsOfType<FarmView>().Single(v => v.Slot == slot);
    }

    public class FarmTests : FarmGameTest
    {
        [Fact]
        public void ClickingASlotPlacesTheChosenFarmAndEmptiesIt()
        {
            Launch(GameScenes.Home);
            // With BuyFarm already done, placing farms moves the tutorial on to ChangeCurrency,
            // which is asserted below.
            TaskUtils.SetTaskCompleted(Task.BuyFarm);
            var first = Farm(FarmType.Type1);
            var second = Farm(FarmType.Type3);

            Click(ButtonOf(View(1), "_button"));
            var items = Dialogs.GetComponentsInChildren<InventoryFarmView>();
            Assert.Equal(2, items.Length);
            // Slot 1 offers both inventory farms. Once the first is placed, slot 2 lists only the
            // second.
            Click(ButtonOf(items[0], "_button"));
            Click(ButtonOf(View(2), "_button"));
            Click(ButtonOf(Dialogs.GetComponentsInChildren<InventoryFarmView>().Single(), "_button"));

            Assert.Equal(first, Farms.GetFarm(1));
            Assert.Equal(second, Farms.GetFarm(2));
            Assert.True(first.IsWorking() && second.IsWorking());
            Assert.Equal(Task.ChangeCurrency, TaskUtils.GetCurrentTask());
            var image = (Image) Field(View(2), "_farmImage");
            Assert.True(image.gameObject.activeSelf);
            Assert.Equal(Find<FarmSpritesContainer>().GetFarmSprite(FarmType.Type3, FarmViewSide.Top), image.sprite);
            Assert.Equal("FarmSample3(Clone)", ((GameObject) Field(View(2), "_farmObject")).name);
            Assert.False(((FarmButtonPulse) Field(View(2), "_pulse")).Active);

            // Tapping a filled slot opens the inventory dialog, whose empty button unslots and
            // stops the farm and removes its image and object. The relaunch then shows that the
            // change was saved.
            Click(ButtonOf(View(1), "_button"));
            Click(ButtonOf(Dialogs.GetComponentInChildren<InventoryDialog>(), "_emptyButton"));

            Assert.Null(Farms.GetFarm(1));
            Assert.False(first.IsWorking());
            Assert.False(((Image) Field(View(1), "_farmImage")).gameObject.activeSelf);
            Assert.True((GameObject) Field(View(1), "_farmObject") == null);
            Assert.False(Dialogs.HasActiveDialog());
            Relaunch(GameScenes.Home);
            Assert.True(((Image) Field(View(2), "_farmImage")).gameObject.activeSelf);
            Assert.Null(Farms.GetFarm(1));
        }

        /// <summary>
        /// The Comp and StorageComp scenes show the mined counts of their locations; Relaunch
        /// registers them again.
        /// </summary>
        protected override void RegisterScenes()
        {
            EngineHost.RegisterScene("Comp", () => GameScenes.BuildFarmScene(Location.Comp, 1, 0));
            EngineHost.RegisterScene("StorageComp", () => GameScenes.BuildFarmScene(Location.StorageComp, 1, 0));
        }

        private static string Count(Currency currency) => Object.FindObjectsOfType<FarmedCurrencyCountView>()
            .Single(v => v.Currency == currency).GetComponent<Text>().text;

        [Fact]
        public void RunningFarmsMineIntoTheCountsOfTheirLocation()
        {
            LaunchWithRates();
            var btc = Farm(FarmType.Type1, 1);
            var eth = Farm(FarmType.Type1, 2);
            Farms.SetFarmCurrency(eth, Currency.Ethereum);
            var storage = Farm(FarmType.Type3, 10);

            // 2.6 cycles give each Type1 farm two full batches. The BTC farm mines 20 units ×
            // 0.00001 × $100,000 = $20 out of 2,000. The ETH farm mines 60 × 0.0001 × $4,000 =
            // $24. The Type3 farm in storage slot 10 mines 100 BTC units, worth $100 of its 8,000.
            // Total BTC is 20 + 100 = 120.
            Pass(BtcCycle * 26 / 10);

            Assert.Equal(120, CurrencyUtils.GetCurrencyCount(Currency.Bitcoin));
            Assert.Equal(60, CurrencyUtils.GetCurrencyCount(Currency.Ethereum));
            Assert.Equal((20, 1980), (btc.MoneyEarned, btc.GetWorkingMoneyLeft()));
            Assert.Equal((24, 1976), (eth.MoneyEarned, eth.GetWorkingMoneyLeft()));
            Assert.Equal((100, 7900), (storage.MoneyEarned, storage.GetWorkingMoneyLeft()));
            // Each scene's count view shows its own location: 20 at Home and Comp, 100 at
            // StorageComp.
            Assert.Equal("20 x 0.00001 BTC", Count(Currency.Bitcoin));
            Assert.Equal("60 x 0.0001 ETH", Count(Currency.Ethereum));
            LoadScene("StorageComp");
            Assert.Equal("100 x 0.00001 BTC", Count(Currency.Bitcoin));
            LoadScene("Comp");
            Assert.Equal("20 x 0.00001 BTC", Count(Currency.Bitcoin));
        }

        [Fact]
        public void PayoutIsCappedByWorkingMoneyKeepsThePartCycleAndStopsAtZero()
        {
            LaunchWithRates();
            var full = Farm(FarmType.Type1, 1);
            var low = Farm(FarmType.Type1, 2);
            low.SetWorkingMoneyLeft(15);
            // 3.5 cycles give the full farm three batches ($30) and leave half a cycle on its
            // start time. The low farm's 15 drops to 5 after the first batch, then to 0 after a
            // second batch that still pays 10 units. It earns 20 and stops, so total BTC is 30 +
            // 20 = 50.
            Pass(BtcCycle * 7 / 2);

            Assert.Equal((30, 1970), (full.MoneyEarned, full.GetWorkingMoneyLeft()));
            Assert.InRange(Now - full.GetStartTime(), BtcCycle / 2, BtcCycle / 2 + 100000000);
            Assert.Equal((20, 0), (low.MoneyEarned, low.GetWorkingMoneyLeft()));
            Assert.False(low.IsWorking());
            Assert.Equal(50, CurrencyUtils.GetCurrencyCount(Currency.Bitcoin));
            EngineHost.RunFrames(20);
            // After the frames, the stopped farm's button pulses with its scale off 1, while the
            // working farm's button does not pulse.
            var pulse = (FarmButtonPulse) Field(View(2), "_pulse");
            Assert.True(pulse.Active);
            Assert.NotEqual(1f, pulse.transform.localScale.x);
            Assert.False(((FarmButtonPulse) Field(View(1), "_pulse")).Active);
        }

        [Fact]
        public void FarmsSwitchSellAndReloadWithTheStorageRooms()
        {
            Launch(GameScenes.Home);
            var farm = Farm(FarmType.Type1, 1);
            var other = Farm(FarmType.Type1);

            Farms.SetFarmOn(farm, false);
            Assert.False(farm.IsWorking());
            // A switched-off farm's slot pulses; once the farm is on and mining again, it stops
            // pulsing.
            Assert.True(((FarmButtonPulse) Field(View(1), "_pulse")).Active);
            Farms.SetFarmOn(farm, true);
            Farms.SetFarmCurrency(farm, Currency.Ethereum);
            Pass(2900000000);
            Assert.Equal(10, CurrencyUtils.GetCurrencyCount(Currency.Ethereum));
            Assert.False(((FarmButtonPulse) Field(View(1), "_pulse")).Active);

            Farms.OnSellFarm(farm);
            Assert.Null(Farms.GetFarm(1));
            Assert.False(farm.IsWorking());

            // Slot 20 does not exist on a fresh save. After one storage room and a Restart, slot
            // 44 holds a farm through another Restart, while slot 45 is still missing.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Farms.GetFarm(20));
            StorageUtils.AddRoom();
            Farms.Restart();
            Farms.SetFarmToSlot(44, other);
            Farms.Restart();
            Assert.Equal(other, Farms.GetFarm(44));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Farms.GetFarm(45));
        }
    }
}
