/*
 * Checks the electricity counters of the Home and Storage scenes. Farms in slots add to their
 * counter's used amount as game time passes, the counter's dialog shows reading and cost, and
 * paying moves used into paid and takes money. Amounts are kept in micro watt-hours, so 9,000 Wh
 * is stored as 9000000000.
 */
using System;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Branovia.BitcoinDealer.App.Farming.ElectricityUtils;

namespace Branovia.BitcoinDealer.Tests
{
    public class ElectricityTests : FarmGameTest
    {
        /// <summary>
        /// One hour in DateTime ticks of 100 ns: 3,600 s × 10,000,000.
        /// </summary>
        private const long Hour = 36000000000;

        /// <summary>
        /// Registers the Storage scene for the first launch; Relaunch calls the override again
        /// after the engine reset.
        /// </summary>
        public ElectricityTests() => RegisterScenes();

        protected override void RegisterScenes() =>
            EngineHost.RegisterScene("Storage", () => GameScenes.BuildFarmScene(Location.Storage, 10, 19));

        private static ElectricityDialog OpenCounter()
        {
            Click(Find<ElectricityCounterView>().GetComponent<Button>());
            return Dialogs.GetComponentInChildren<ElectricityDialog>();
        }

        /// <summary>
        /// Returns the six dialog readings in display order: previous, current, consumed, cost,
        /// month sum and total.
        /// </summary>
        private static string[] Texts(ElectricityDialog d) => new[]
        {
            TextOf(d, "_prevValueText"), TextOf(d, "_currValueText"), TextOf(d, "_consumedText"),
            TextOf(d, "_costText"), TextOf(d, "_payForMonthText"), TextOf(d, "_summText"),
        };

        [Fact]
        public void SlottedFarmsAreBilledToTheirCounterAndPaidFromItsDialog()
        {
            Launch(GameScenes.Home);
            Farm(FarmType.Type1, 1);
            Farm(FarmType.Type3, 2);
            Farm(FarmType.Type1, 10);
            Farm(FarmType.Type1, 11);

            // Over 10 hours, Home gains 9,000 Wh from slots 1 and 2: a Type1 farm at 300 Wh per
            // hour, as OnlyFarmsWorkingInSlotsDraw shows, plus a Type3 farm at 600. Storage gains
            // 6,000 Wh from its two Type1 farms in slots 10 and 11.
            Pass(10 * Hour);

            var home = OpenCounter();
            // At $2 per 1,000 Wh, 9,000 Wh costs $18, so the starting 5,000 drops to 4,982.
            Assert.Equal(new[] { "0 Wh", "9,000 Wh", "9,000 Wh", "$2", "$18", "$18" }, Texts(home));
            Click(ButtonOf(home, "_payButton"));
            Assert.True(home == null);
            Assert.Equal(4982, CurrencyUtils.GetMoneyCount());
            // The ranges allow for the frames that run after Pass.
            Assert.InRange(GetPaidCount(CounterType.Home), 9000000000, 9001000000);
            Assert.InRange(GetUsedCountMicroWH(CounterType.Home), 0, 1000000);
            Assert.Contains("PlayOneShot: Sounds/18_money_spend", EngineHost.Log);

            LoadScene("Storage");
            var storage = OpenCounter();
            // Storage charges $4 per 1,000 Wh, so 6,000 Wh costs $24. With $23 the payment is
            // refused and nothing changes.
            Assert.Equal(new[] { "0 Wh", "6,000 Wh", "6,000 Wh", "$4", "$24", "$24" }, Texts(storage));
            SetMoney(23);
            Click(ButtonOf(storage, "_payButton"));
            Assert.Equal(new[] { "Not enough money" }, Toasts());
            Assert.Equal(23, CurrencyUtils.GetMoneyCount());
            Assert.Equal(0, GetPaidCount(CounterType.Storage));
            Click(ButtonOf(storage, "_cancelButton"));
            Assert.False(Dialogs.HasActiveDialog());

            BitcoinStaticContainer.PremFeaturesState.AddPurchase(PremPurchase.NuclearReactor);
            Click(Find<ElectricityCounterView>().GetComponent<Button>());
            Assert.Equal("Nuclear reactor", TextOf(Dialogs.GetComponentInChildren<ThreeButtonDialog>(), "_titleText"));
        }

        [Fact]
        public void ForcedBillOpensWithTheSceneCannotBeClosedAndTakesWhatCashCovers()
        {
            Launch();
            // The unpaid 25,000 Wh costs $50. A last pay time older than MaxPayInterval makes the
            // bill open when Home loads.
            AddUsedCount(CounterType.Home, 25000000000);
            SetLastPayTime(CounterType.Home, DateTime.UtcNow.Ticks - MaxPayInterval - 1);
            SetMoney(7);
            LoadScene(GameScenes.Home);
            EngineHost.RunFrame();

            var dialog = Dialogs.GetComponentInChildren<ElectricityDialog>();
            // Clicks on the close and cancel buttons are expected to throw, and the pay button
            // still works after Hide.
            Assert.Throws<InvalidOperationException>(() => Click(ButtonOf(dialog, "_closeButton")));
            Assert.Throws<InvalidOperationException>(() => Click(ButtonOf(dialog, "_cancelButton")));
            dialog.Hide();
            // $7 pays for 3,000 Wh at $6, leaving $1 and 22,000 Wh used. Later, with $100, the
            // remaining $44 is paid, leaving $56, and the next load opens no bill.
            Click(ButtonOf(dialog, "_payButton"));
            Assert.True(dialog == null);
            Assert.Equal(1, CurrencyUtils.GetMoneyCount());
            Assert.Equal(22000000000, GetUsedCountMicroWH(CounterType.Home));
            Assert.Equal(3000000000, GetPaidCount(CounterType.Home));

            SetMoney(100);
            LoadScene(GameScenes.Home);
            EngineHost.RunFrame();
            Click(ButtonOf(Dialogs.GetComponentInChildren<ElectricityDialog>(), "_payButton"));
            Assert.Equal(56, CurrencyUtils.GetMoneyCount());
            LoadScene(GameScenes.Home);
            Assert.False(Dialogs.HasActiveDialog());
        }

        [Fact]
        public void ReadingsTruncateToWattHoursAndPricesRoundHalfUp()
        {
            Launch(GameScenes.Home);
            AddUsedCount(CounterType.Home, 250000000);
            AddUsedCount(CounterType.Storage, 124999999);
            var home = OpenCounter();
            // 250 Wh at $2 per 1,000 Wh is $0.50, which rounds up to $1.
            Assert.Equal(new[] { "0 Wh", "250 Wh", "250 Wh", "$2", "$1", "$1" }, Texts(home));
            home.Hide();
            LoadScene("Storage");
            // 124,999,999 µWh shows as 124 Wh. At $4 per 1,000 Wh it costs just under $0.50, which
            // rounds to $0.
            Assert.Equal(new[] { "0 Wh", "124 Wh", "124 Wh", "$4", "$0", "$0" }, Texts(OpenCounter()));
        }

        [Fact]
        public void OnlyFarmsWorkingInSlotsDraw()
        {
            Launch(GameScenes.Home);
            var farm = Farm(FarmType.Type1, 1);
            Farm(FarmType.Type1, 2);
            Pass(Hour);
            Farms.SetFarmOn(farm, false);
            Farms.SetFarmToSlot(1, null);
            Farms.SetFarmToSlot(2, null);
            Pass(Hour);
            Farms.SetFarmToSlot(3, farm);
            Pass(Hour);
            Farms.SetFarmOn(farm, false);
            Relaunch(GameScenes.Home);
            Pass(Hour);
            // Hour one: two Type1 farms draw 600 Wh. Hour two: off and unslotted, nothing. Hour
            // three: placed in slot 3, the farm works again and draws 300. Hour four: switched
            // off, nothing. That gives 600 + 0 + 300 + 0 = 900 Wh, and turning the farm on again
            // adds 300 for 1,200.
            Assert.InRange(GetUsedCountMicroWH(CounterType.Home), 900000000, 901000000);
            Farms.SetFarmOn(Farms.GetFarm(3), true);
            Pass(Hour);
            Assert.InRange(GetUsedCountMicroWH(CounterType.Home), 1200000000, 1201000000);
        }

        [Fact]
        public void ASpentFarmStopsDrawingAndStaysStoppedInANewSlot()
        {
            LaunchWithRates();
            var farm = Farm(FarmType.Type1, 1);
            // With one unit of working money, the farm is spent within the first hour. The reading
            // then stays fixed through another hour, a slot change and a relaunch.
            farm.SetWorkingMoneyLeft(1);
            Pass(Hour);
            EngineHost.RunFrames(21);
            long used = GetUsedCountMicroWH(CounterType.Home);
            Pass(Hour);
            Assert.False(farm.IsWorking());
            Assert.Equal(used, GetUsedCountMicroWH(CounterType.Home));

            Farms.SetFarmToSlot(1, null);
            Farms.SetFarmToSlot(3, farm);
            Assert.False(farm.IsWorking());
            Relaunch(GameScenes.Home);
            Pass(Hour);
            Assert.Equal(used, GetUsedCountMicroWH(CounterType.Home));
        }
    }
}
