/*
 * Tests of the stats dialog, which lists the farms placed in slots of the current location and
 * gives each row on/off, repair and currency buttons. FarmGameTest supplies Farm, Farms, SetMoney
 * and LaunchWithRates, and Show opens the dialog through the StatsButton and returns the rows of
 * the newest dialog. The tests check row texts, which buttons are active, money after a repair,
 * and the farm's currency and working money.
 */
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.App.Tutorial;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using Branovia.BitcoinDealer.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class StatsTests : FarmGameTest
    {
        public StatsTests() => RegisterScenes();

        /// <summary>
        /// Registers a Storage farm scene so a test can move there and see which farms its stats
        /// list shows.
        /// </summary>
        protected override void RegisterScenes() => EngineHost.RegisterScene("Storage", () => GameScenes.BuildFarmScene(Location.Storage, 10, 19));

        private static StatsView[] Show()
        {
            // The two frames let the dialog fill its list before the rows are read, and Last takes
            // the newest StatsDialog in case an earlier one is still under Dialogs.
            Click(Find<StatsButton>().GetComponent<Button>());
            EngineHost.RunFrames(2);
            return Dialogs.GetComponentsInChildren<StatsDialog>().Last().GetComponentsInChildren<StatsView>();
        }

        private static bool Active(Component owner, string field) => ((Component) Field(owner, field)).gameObject.activeSelf;

        /// <summary>
        /// The farm is placed in the slot, switched off and given zero working money, which turns
        /// its row into a repair row.
        /// </summary>
        private static InventoryFarm Spent(FarmType type, int slot)
        {
            var farm = Farm(type, slot);
            Farms.SetFarmOn(farm, false);
            farm.SetWorkingMoneyLeft(0);
            return farm;
        }

        [Fact]
        public void StatsRowsShowSlotFarmsAndSwitchRepairAndRetuneThem()
        {
            LaunchWithRates();
            TaskUtils.SetTaskCompleted(Task.BuyFarm);
            var farm = Farm(FarmType.Type1, 3);
            Farm(FarmType.Type1, 1);
            var spent = Spent(FarmType.Type3, 2);
            Farm(FarmType.Type1, 12);
            Farm(FarmType.Type1, 10);

            // Only the slot 1, 2 and 3 farms of this location get rows, ordered by number although
            // they were placed out of order.
            var rows = Show();
            Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => TextOf(r, "_numberText")));
            var row = rows[2];
            Assert.Equal(("0 x 0.01 per hour", "50", "0", "100%"), (TextOf(row, "_currentCurrencyInDayText"),
                TextOf(row, "_dollarInDayText"), TextOf(row, "_extractionSummary"), TextOf(row, "_stateText")));
            // Only the prefix is compared, because the elapsed time can tick between placing the
            // farm and reading the row.
            Assert.StartsWith("In work: 0:00:0", TextOf(row, "_timeInWork"));
            Click(ButtonOf(row, "_offButton"));
            Assert.False(farm.IsWorking());
            Assert.Equal("Off", TextOf(row, "_stateText"));
            Click(ButtonOf(row, "_onButton"));
            Assert.True(farm.IsWorking() && Active(row, "_offButton"));

            // In the first line _view2 is the Ethereum view, matching the "Bitcoin,Ethereum"
            // layout checked in the next test, and picking it also advances the tutorial task to
            // Finish.
            var eth = (StatsCurrencyView) Field(row.GetComponentInChildren<StatsCurrencyLineView>(), "_view2");
            Click(ButtonOf(eth, "_iconImageButton"));
            Assert.Equal(Currency.Ethereum, farm.GetCurrency());
            Assert.Equal("1 x 0.01 per hour", TextOf(row, "_currentCurrencyInDayText"));
            Assert.Equal(Task.Finish, TaskUtils.GetCurrentTask());

            // A spent farm's row hides the switch buttons and the state text and leaves the repair
            // button.
            Assert.False(Active(rows[1], "_onButton") || Active(rows[1], "_offButton") || Active(rows[1], "_stateText"));
            Click(ButtonOf(rows[1], "_repiarButton"));
            var confirm = Dialogs.GetComponentsInChildren<ThreeButtonDialog>().Single();
            Assert.Equal("Repair this farm for $2,000?", TextOf(confirm, "_messageText"));
            Click(ButtonOf(confirm, "_positiveButton"));
            // The $2,000 repair leaves 3000, gives the farm 8000 working money, switches it on and
            // plays the repair sound.
            Assert.Equal(3000, CurrencyUtils.GetMoneyCount());
            Assert.Equal(8000, spent.GetWorkingMoneyLeft());
            Assert.True(spent.IsWorking() && Active(rows[1], "_offButton"));
            Assert.Contains("PlayOneShot: Sounds/21_repair_sound", EngineHost.Log);

            LoadScene("Storage");
            // In Storage, only two rows are listed, numbered 1 and 3.
            Assert.Equal(new[] { "1", "3" }, Show().Select(r => TextOf(r, "_numberText")));
        }

        /// <summary>
        /// Builds one string per row: lines are joined by "|", and each line lists the _currency of
        /// its active views joined by ","; for example, "Bitcoin,Ethereum|Litecoin" means a line of
        /// two and then a line of one.
        /// </summary>
        private static string Layout(StatsView row) => string.Join("|", row.GetComponentsInChildren<StatsCurrencyLineView>()
            .Select(line => string.Join(",", new[] { "_view1", "_view2" }.Select(f => (Component) Field(line, f))
                .Where(v => v.gameObject.activeSelf).Select(v => Field(v, "_currency")))));

        [Fact]
        public void RowsLayCurrenciesTwoThenOneAndMarkLowWorkingMoney()
        {
            Launch(GameScenes.Home);
            // The two background sprites are loaded from Resources onto the row prefab, so the
            // test can tell which one each row uses by its name.
            var item = ((ListView) Field(((GameObject) Field(Dialogs, "_statsDialogPrefab")).GetComponent<StatsDialog>(), "_listView"));
            foreach (var f in new[] { "_normalBack", "_lowBack" })
            {
                EngineHost.SetField(((GameObject) Field(item, "_itemPrefab")).GetComponent<StatsView>(), f, Resources.Load<Sprite>(f));
            }
            TaskUtils.SetTaskCompleted(Task.BuyFarm);
            TaskUtils.SetTaskCompleted(Task.ApplyFarm);
            var farm = Farm(FarmType.Type9, 1);
            // With 1800 and 300 working money the rows get the low background, while 301 keeps the
            // normal one, although 301 and 300 both show 15%.
            Farm(FarmType.Type6, 2).SetWorkingMoneyLeft(1800);
            Farm(FarmType.Type1, 3).SetWorkingMoneyLeft(301);
            Farm(FarmType.Type1, 4).SetWorkingMoneyLeft(300);

            var rows = Show();
            Assert.Equal("Bitcoin,Ethereum|Litecoin|Dash,Monero", Layout(rows[0]));
            Assert.Equal("Bitcoin,Ethereum|Litecoin|Dash", Layout(rows[1]));
            Assert.Equal("Bitcoin,Ethereum", Layout(rows[2]));
            Assert.Equal(new[] { "_normalBack", "_lowBack", "_normalBack", "_lowBack" },
                rows.Select(r => ((ResizeProgressBar) Field(r, "_timeLeftProgress")).BackImage.sprite.name));
            Assert.Equal(new[] { "100%", "03%", "15%", "15%" }, rows.Select(r => TextOf(r, "_stateText")));
            var line = rows[0].GetComponentInChildren<StatsCurrencyLineView>();
            // The farm's current currency view is highlighted, and clicking it keeps Bitcoin and
            // moves the tutorial on to ChangeCurrency.
            Assert.True(Active((Component) Field(line, "_view1"), "_highlightImage"));
            Click(ButtonOf((Component) Field(line, "_view1"), "_iconImageButton"));
            Assert.Equal(Currency.Bitcoin, farm.GetCurrency());
            Assert.Equal(Task.ChangeCurrency, TaskUtils.GetCurrentTask());
        }

        /// <summary>
        /// Presses repair, checks the $350 price and accepts it; the caller checks whether the
        /// repair went through.
        /// </summary>
        private static void Repair(StatsView row)
        {
            Click(ButtonOf(row, "_repiarButton"));
            var confirm = Dialogs.GetComponentInChildren<ThreeButtonDialog>();
            Assert.Equal("Repair this farm for $350?", TextOf(confirm, "_messageText"));
            Click(ButtonOf(confirm, "_positiveButton"));
        }

        [Fact]
        public void RepairCostsHalfThePricePaidAndRestoresTheTypesWorkingMoney()
        {
            Launch(GameScenes.Home);
            var farm = Spent(FarmType.Type1, 1);
            // With a recorded price of 700, the repair costs half of that, $350.
            farm.SetPrice(700);
            var row = Show().Single();
            SetMoney(349);
            // One dollar short, the repair only toasts and leaves money and working money
            // unchanged.
            Repair(row);
            Assert.Equal(new[] { "Not enough money" }, Toasts());
            Assert.Equal((349, 0), (CurrencyUtils.GetMoneyCount(), farm.GetWorkingMoneyLeft()));
            SetMoney(350);
            Repair(row);
            // Paying exactly $350 empties the purse and restores Type1's 2000 working money.
            Assert.Equal((0, 2000), (CurrencyUtils.GetMoneyCount(), farm.GetWorkingMoneyLeft()));
            Assert.True(farm.IsWorking());
        }
    }
}
