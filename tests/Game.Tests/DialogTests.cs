/*
 * Drives the dialog container (Dialogs) in the running Home scene through its buttons, the way a
 * player would. The first test opens each dialog, runs one frame, checks that it is active under
 * the container and shows the expected text, then closes it with its close button. The second test
 * wires handlers into the dialogs and records every call in one list whose order is asserted at
 * the end. The third test checks that a premium purchase only takes effect when the purchase
 * helper pays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Computer;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Exchange;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Branovia.BitcoinDealer.App.Currencies.Currency;

namespace Branovia.BitcoinDealer.Tests
{
    public class DialogTests : GameTest
    {
        /// <summary>
        /// Records handler calls as strings in call order and serves as the callback for both
        /// inventory dialogs. GetFarm always returns null, so every slot looks empty to the
        /// inventory dialog.
        /// </summary>
        private sealed class Calls : List<string>, InventoryDialog.ICallback, SelectInventoryDialog.ICallback
        {
            public InventoryFarm GetFarm(int slot) => null;
            public void SetFarmToSlot(int slot, InventoryFarm farm) { }
            /// <summary>
            /// Adds one entry per apply, joining the selected farms' types with commas, so
            /// selecting only a Type2 farm adds "Type2".
            /// </summary>
            public void OnFarmsSelected(List<InventoryFarm> farms) => Add(string.Join(",", farms.Select(farm => farm.FarmType)));
        }

        private static void ClickIn(Component owner, string field) => Click(ButtonOf(owner, field));

        /// <summary>
        /// Presses the keypad digit buttons in order and then apply. For example, digits 4 and 2
        /// press buttons [4] and [2], and the handler receives 42.
        /// </summary>
        private static void Type(ChooseCountDialog dialog, params int[] digits)
        {
            foreach (int digit in digits)
            {
                Click(((Button[]) Field(Field(dialog, "_keyboard"), "_digitButtons"))[digit]);
            }
            ClickIn(dialog, "_applyButton");
        }

        [Fact]
        public void EveryShowMethodShowsItsDialogSetUpUntilItIsHidden()
        {
            Launch(GameScenes.Home);
            var d = Dialogs;
            var farm = ShopUtils.CreateNewFarm(FarmType.Type2);
            // Maps each dialog type to a text field and the value it should show. Each value
            // follows the Show arguments below, such as price 2000 shown as "$2,000" and rate 70
            // as "$70".
            var texts = new Dictionary<Type, (string, string)>
            {
                [typeof(ShopConfirmDialog)] = ("_priceText", "$2,000"),
                [typeof(PcExchangeCountDialog)] = ("_rateText", "$70"),
                [typeof(PackageContentDialog)] = ("_countText", "3"),
                [typeof(PcFleaMarketConfirmDialog)] = ("_nameText", "Farm Mk 2"),
                [typeof(ExchangeCountDialog)] = ("_sellRateText", "80"),
                [typeof(PremPurchaseCompletedDialog)] = ("_nameText", "Nuclear reactor"),
                [typeof(ThreeButtonDialog)] = ("_titleText", "Rate the game"),
            };
            var shows = new Func<Dialog>[]
            {
                () => d.ShowInventoryDialog(BitcoinStaticContainer.FarmsController),
                () => d.ShowInventorySelectDialog(new List<InventoryFarm>(), new List<InventoryFarm>(), null),
                () => d.ShowShopConfirmDialog(new FarmShopItem(farm, 2000), null, null),
                () => d.ShowStatsDialog(StatsDialog.Type.Home, BitcoinStaticContainer.FarmsController),
                d.ShowPcExchangeDialog,
                () => d.ShowPcExchangeCountDialog(Dash, PcExchangeCountDialog.Type.Buy, 70, null),
                d.ShowExchangeBankDialog,
                d.ShowPcPurseDialog,
                d.ShowPackagesListDialog,
                () => d.ShowPackageContentDialog(new PackageContent(FarmType.Type2, 3)),
                d.ShowPcPostOrdersListDialog,
                d.ShowPcFleaMarketDialog,
                () => d.ShowPcFleaMarketConfirmDialog(Find<FarmSpritesContainer>(), farm, null),
                d.ShowPcBankDialog,
                () => d.ShowExchangeCountDialog(Dash, 90, 80, null),
                d.ShowMenuDialog,
                () => d.ShowElectricityDialog(ElectricityUtils.CounterType.Home, false),
                d.ShowPremPurchaseDialog,
                () => d.ShowShopListDialog(new List<object>(), null, null),
                () => d.ShowPremPurchaseCompletedDialog(PremPurchaseItem.GetItem("nuclear_reactor")),
                () => d.ShowRateDialog(null),
                d.ShowOfficeOrdersDialog,
                d.ShowOfficeRequestsDialog,
                d.ShowOfficeInventoryDialog,
                () => d.ShowBetDialog(Bitcoin),
                d.ShowBetListDialog,
            };
            foreach (var show in shows)
            {
                var dialog = show();
                // One frame lets the dialog set itself up before its state is read.
                EngineHost.RunFrame();
                Assert.True(dialog.gameObject.activeInHierarchy && dialog.transform.parent == d.transform, dialog.name);
                Assert.True(d.HasActiveDialog());
                if (texts.TryGetValue(dialog.GetType(), out var text))
                {
                    Assert.Equal(text.Item2, TextOf(dialog, text.Item1));
                }
                // After the close button, the dialog compares equal to null under Unity's
                // equality, meaning it was destroyed. The container must then report no open
                // dialog before the next one is shown.
                ClickIn(dialog, "_closeButton");
                Assert.True(dialog == null);
                Assert.False(d.HasActiveDialog());
            }

            // The toast fills money_format with 5, giving "$5". It is found as a container child
            // with no Dialog component, and it is gone after 130 frames.
            d.ShowToast("money_format", 5);
            Assert.Equal(new[] { "$5" }, Toasts());
            EngineHost.RunFrames(130);
            Assert.Empty(Toasts());
        }

        [Fact]
        public void EachHandlerIsCalledByItsButton()
        {
            Launch(GameScenes.Home);
            var d = Dialogs;
            var calls = new Calls();
            var a = ShopUtils.CreateNewFarm(FarmType.Type1);
            var b = ShopUtils.CreateNewFarm(FarmType.Type2);

            var inventory = d.ShowInventoryDialog(calls, dialog => calls.Add("prem"));
            // Slot 4 holds no farm because Calls.GetFarm returns null, so the empty button stays
            // hidden.
            inventory.SetSlot(4);
            EngineHost.RunFrame();
            Assert.False(ButtonOf(inventory, "_emptyButton").gameObject.activeSelf);
            ClickIn(inventory, "_premBuyButton");
            inventory.Hide();

            // Farm a starts preselected. Clicking row 0 deselects it and clicking row 1 selects b,
            // so apply reports only b, recorded as "Type2".
            var select = d.ShowInventorySelectDialog(new List<InventoryFarm> { a, b }, new List<InventoryFarm> { a }, calls);
            EngineHost.RunFrame();
            var rows = select.GetComponentsInChildren<InventoryFarmView>();
            ClickIn(rows[0], "_button");
            ClickIn(rows[1], "_button");
            Assert.True(((Image) Field(rows[1], "_selectedImage")).gameObject.activeSelf);
            ClickIn(select, "_applyButton");

            var pc = d.ShowPcExchangeCountDialog(Dash, PcExchangeCountDialog.Type.Sell, 70, (dialog, count) => calls.Add("pc" + count));
            EngineHost.RunFrame();
            // Both count dialogs are open at once, and each apply reaches its own handler, giving
            // "pc42" and "ex7".
            Type(pc, 4, 2);
            var exchange = d.ShowExchangeCountDialog(Dash, 90, 80, (dialog, count) => calls.Add("ex" + count));
            EngineHost.RunFrame();
            Type(exchange, 7);
            pc.Hide();
            exchange.Hide();
            ClickIn(d.ShowPcFleaMarketConfirmDialog(Find<FarmSpritesContainer>(), b, (dialog, farm) => calls.Add("flea" + farm.FarmType)), "_yesButton");
            ClickIn(d.ShowRateDialog(() => calls.Add("rate+"), () => calls.Add("rate-")), "_negativeButton");
            // With only a positive handler, the neutral button is hidden.
            var rate = d.ShowRateDialog(() => calls.Add("rate+"));
            Assert.False(ButtonOf(rate, "_neutralButton").gameObject.activeSelf);
            ClickIn(rate, "_positiveButton");

            Assert.Equal(new[] { "prem", "Type2", "pc42", "ex7", "fleaType2", "rate-", "rate+" }, calls);
        }

        [Fact]
        public void APaidReactorShowsOnTheCounterAndEndsForcedBillsWhileUnpaidChangesNothing()
        {
            Launch(GameScenes.Home);
            var data = BitcoinStaticContainer.BitcoinDataHelper;
            // A large unpaid usage with a last pay time of 1 makes loading Home open the
            // electricity dialog by itself.
            data.SetLong("ElectricityUtils_electricity_used", 20000000000);
            data.SetLong("ElectricityUtils_pay_time", 1);
            string error = null;
            StaticContainer.PremPurchaseHelper.MakePurchase("nuclear_reactor", e => error = e);

            // Without PaysForTests, the purchase fails with this error and the counter's image
            // stays fully transparent.
            Assert.Equal("billing_unavailable", error);
            Assert.Equal(0f, Find<ElectricityCounterView>().GetComponent<Image>().color.a);
            LoadScene(GameScenes.Home);
            // The forced bill is destroyed directly so that the second purchase runs without it.
            UnityEngine.Object.Destroy(Find<ElectricityDialog>().gameObject);

            StaticContainer.PremPurchaseHelper.PaysForTests = true;
            StaticContainer.PremPurchaseHelper.MakePurchase("nuclear_reactor", e => error = e);

            Assert.Null(error);
            // After a paid purchase, the counter turns white and reloading Home opens no forced
            // bill. Tapping the counter then shows the reactor dialog instead of the bill, and the
            // inventory stays empty.
            Assert.Equal(Color.white, Find<ElectricityCounterView>().GetComponent<Image>().color);
            LoadScene(GameScenes.Home);
            Assert.Null(Find<ElectricityDialog>());
            Click(Find<ElectricityCounterView>().GetComponent<Button>());
            Assert.Equal("Nuclear reactor", TextOf(Find<ThreeButtonDialog>(), "_titleText"));
            Assert.Empty(InventoryUtils.GetAllFarms());
        }
    }
}
