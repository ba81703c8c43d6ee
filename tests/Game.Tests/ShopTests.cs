/*
 * Tests of the shop scene, run through the scripted engine host. Each test launches the scene that
 * RegisterShop builds, clicks buttons found by their private field names, and then checks the farm
 * views, dialogs, toasts, money, inventory and saved slot states. Shown reads a slot's farm type
 * back from its image sprite, Buy opens and confirms a money purchase, and Rows lists the items of
 * the open shop list dialog. Billing fails with a toast unless a test sets PaysForTests on the
 * premium purchase helper, and the premium tests rely on that.
 */
using System;
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.App.Tutorial;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Branovia.BitcoinDealer.App.Farming.FarmType;
using static Branovia.BitcoinDealer.App.Shop.ShopSlot;

namespace Branovia.BitcoinDealer.Tests
{
    /// <summary>
    /// Each test gets a fresh instance, and the constructor registers the Shop scene so that
    /// Launch(Shop) and LoadScene(Shop) can build it.
    /// </summary>
    public class ShopTests : GameTest
    {
        /// <summary>
        /// One name serves both to register the scene and to launch or reload it.
        /// </summary>
        public const string Shop = "Shop";
        /// <summary>
        /// The random places Top1 to Top4 must draw from these types on a fresh launch, and reset
        /// and reroll results are checked against the same set.
        /// </summary>
        private static readonly FarmType[] Unlocked = { Type1, Type2, Type3 };

        public ShopTests() => RegisterScenes();

        protected override void RegisterScenes() => RegisterShop();

        /// <summary>
        /// The scene holds one ShopFarmView per ShopSlot value, each named after its slot and given
        /// that slot through _shopSlot. It also holds the ShopScene that owns the views, the sprite
        /// containers, and the BuyFarm task anchor and controller the purchase flow reports to.
        /// </summary>
        internal static void RegisterShop() => EngineHost.RegisterScene(Shop, () =>
        {
            var views = Enum.GetValues<ShopSlot>().Select(slot =>
                GameScenes.New<ShopFarmView>(slot.ToString(), view => EngineHost.SetField(view, "_shopSlot", slot))).ToArray();
            GameScenes.New<ShopScene>("Shop", scene => EngineHost.SetField(scene, "_farmViews", views));
            GameScenes.AddSpriteContainers();
            GameScenes.New<TaskAnchor>("BuyFarmAnchor", anchor => EngineHost.SetField(anchor, "_task", Task.BuyFarm));
            GameScenes.AddTaskController(Task.BuyFarm);
        });

        private static ShopFarmView View(ShopSlot slot) => ((ShopFarmView[]) Field(Find<ShopScene>(), "_farmViews"))[(int) slot];

        /// <summary>
        /// A hidden image means the place is empty (None). Otherwise the text after the first
        /// underscore of the sprite name is parsed and cast, so a sprite named "farm_3" gives
        /// (FarmType)3.
        /// </summary>
        private static FarmType Shown(ShopSlot slot)
        {
            var image = (Image) Field(View(slot), "_farmImage");
            return image.gameObject.activeSelf ? (FarmType) int.Parse(image.sprite.name.Split('_')[1]) : None;
        }

        /// <summary>
        /// This is internal so other test classes can click a shop place the same way.
        /// </summary>
        internal static void ClickSlot(ShopSlot slot) => Click(ButtonOf(View(slot), "_button"));

        /// <summary>
        /// It does not check the outcome, so callers assert on money, toasts or the slot
        /// themselves.
        /// </summary>
        private static void Buy(ShopSlot slot)
        {
            ClickSlot(slot);
            Click(ButtonOf(Find<ShopConfirmDialog>(), "_buyButton"));
        }

        /// <summary>
        /// Only rows under the open ShopListDialog are read, in child order, which the tests
        /// compare against the views of particular slots.
        /// </summary>
        private static FarmShopItem[] Rows() => Find<ShopListDialog>().GetComponentsInChildren<ShopFarmView>().Select(row => row.FarmShopItem).ToArray();

        private static FarmType[] Inventory() => InventoryUtils.GetAllFarms().Select(farm => farm.FarmType).ToArray();

        /// <summary>
        /// It returns whichever ThreeButtonDialog is open; the tests use it for the locked-farm
        /// notice and the reset question.
        /// </summary>
        private static ThreeButtonDialog Box => Find<ThreeButtonDialog>();

        private static void Button(string field) => Click(ButtonOf(Find<ShopScene>(), field));

        [Fact]
        public void OpeningTheShopFillsEachPlaceByItsRule()
        {
            Launch(Shop);

            // The four random places only need to hold some unlocked type, while the other eight
            // places are checked against one fixed sequence.
            Assert.All(new[] { Top1, Top2, Top3, Top4 }, slot => Assert.Contains(Shown(slot), Unlocked));
            Assert.Equal(new[] { Type4, Type5, PremType1, Type1, PremType2, Type2, PremType3, Type3 },
                new[] { Top5, Top6, Bot1, Bot2, Bot3, Bot4, Bot5, Bot6 }.Select(Shown));
            // Bot6 holds Type3, and this $4,000 price is what empties the purse in the money
            // purchase test.
            Assert.Equal("$4,000", TextOf(View(Bot6), "_priceText"));
        }

        [Fact]
        public void BuyingWithMoneyTakesThePriceAndUnlocksTheNextType()
        {
            Launch(Shop);
            // Top5 holds a locked type, so the click opens a single-button notice with the price
            // instead of a purchase dialog.
            ClickSlot(Top5);
            Assert.Equal("Buy the farm before this one to unlock it. Price: $8,000", TextOf(Box, "_messageText"));
            Assert.False(ButtonOf(Box, "_negativeButton").gameObject.activeSelf);
            Click(ButtonOf(Box, "_positiveButton"));

            // Bot2 holds an ordinary Type1 farm, so the confirm dialog offers only the money
            // button.
            ClickSlot(Bot2);
            var dialog = Find<ShopConfirmDialog>();
            Assert.False(ButtonOf(dialog, "_premBuyButton").gameObject.activeSelf);
            Click(ButtonOf(dialog, "_buyButton"));

            // Unity's overloaded == reports a destroyed object as null while the C# reference is
            // still set, so Assert.Null would fail here.
            Assert.True(dialog == null);
            Assert.Equal(4000, CurrencyUtils.GetMoneyCount());
            // The bought place is emptied and its redeem time is stamped within the last minute;
            // that redeem time starts the wait before the place rerolls.
            Assert.Equal(None, Shown(Bot2));
            Assert.Equal(None, ShopUtils.GetSlotState(Bot2).FarmType);
            Assert.True(ShopUtils.GetSlotState(Bot2).RedeemTime > DateTime.UtcNow.AddMinutes(-1).Ticks);

            // After Bot2, the $4,000 Bot6 purchase brings money to 0, so the Type2 purchase at
            // Bot4 must fail.
            Buy(Bot6);
            ClickSlot(Bot4);
            Click(ButtonOf(Find<ShopConfirmDialog>(), "_buyButton"));

            // A failed purchase only toasts: the dialog stays open and money, inventory and the
            // slot are unchanged.
            Assert.Equal(new[] { "Not enough money" }, Toasts());
            Assert.NotNull(Find<ShopConfirmDialog>());
            Assert.Equal(0, CurrencyUtils.GetMoneyCount());
            Assert.Equal(new[] { Type1, Type3 }, Inventory());
            Assert.Equal(Type2, Shown(Bot4));
            Find<ShopConfirmDialog>().Hide();

            // Owning Type3 makes Top5's type buyable, so a confirm dialog now opens, while Top6
            // still shows the locked notice.
            ClickSlot(Top5);
            Assert.NotNull(Find<ShopConfirmDialog>());
            Find<ShopConfirmDialog>().Hide();
            ClickSlot(Top6);
            Assert.Null(Find<ShopConfirmDialog>());
            Assert.NotNull(Box);
        }

        [Fact]
        public void TheShopListOffersTheUnlockedItemsAndSellsThem()
        {
            Launch(Shop);
            Button("_shopListButton");
            var rows = Find<ShopListDialog>().GetComponentsInChildren<ShopFarmView>();

            // The list skips the locked places Top5 and Top6 and keeps slot order, so rows[4] is
            // Bot1 (PremType1) and rows[9] is Bot6 (Type3).
            Assert.Equal(new[] { Top1, Top2, Top3, Top4, Bot1, Bot2, Bot3, Bot4, Bot5, Bot6 }.Select(slot => View(slot).FarmShopItem), Rows());
            Click(ButtonOf(rows[4], "_button"));
            Assert.Equal(new[] { "Error: billing_unavailable" }, Toasts());
            // A successful money purchase closes the list, takes $4,000 and empties Bot6. On
            // reopening, Bot6 is gone and Top5 appears, because owning Type3 unlocked it.
            Click(ButtonOf(rows[9], "_button"));

            Assert.Null(Find<ShopListDialog>());
            Assert.Equal(1000, CurrencyUtils.GetMoneyCount());
            Assert.Equal(new[] { Type3 }, Inventory());
            Assert.Equal(None, Shown(Bot6));
            Button("_shopListButton");
            Assert.Equal(new[] { Top1, Top2, Top3, Top4, Top5, Bot1, Bot2, Bot3, Bot4, Bot5 }.Select(slot => View(slot).FarmShopItem), Rows());
        }

        [Fact]
        public void APremiumFarmIsGivenOnlyWhenTheBillingPays()
        {
            Launch(Shop);
            // Bot3 holds PremType2, which can only be bought through billing, so the money button
            // is hidden.
            ClickSlot(Bot3);
            var dialog = Find<ShopConfirmDialog>();
            Assert.False(ButtonOf(dialog, "_buyButton").gameObject.activeSelf);
            Click(ButtonOf(dialog, "_premBuyButton"));

            // With billing unavailable, the farm is not granted and the dialog stays open for
            // another try.
            Assert.Equal(new[] { "Error: billing_unavailable" }, Toasts());
            Assert.Empty(Inventory());
            Assert.NotNull(Find<ShopConfirmDialog>());

            // From here the premium purchase helper reports success, so the same click grants the
            // farm.
            StaticContainer.PremPurchaseHelper.PaysForTests = true;
            Click(ButtonOf(dialog, "_premBuyButton"));

            Assert.True(dialog == null);
            Assert.Equal(new[] { PremType2 }, Inventory());
            Assert.Equal("Premium farm 2", TextOf(Find<PremPurchaseCompletedDialog>(), "_nameText"));
        }

        [Fact]
        public void ResetAfterTheVideoRerollsEveryRandomPlaceAtOnce()
        {
            Launch(Shop);
            Buy(Top1);
            Buy(Bot2);
            // Declining the reset question leaves the emptied places as they are.
            Button("_resetPurchaseTimeButton");
            Click(ButtonOf(Box, "_negativeButton"));
            Assert.Equal(None, Shown(Top1));

            long before = DateTime.UtcNow.Ticks;
            Button("_resetPurchaseTimeButton");
            Click(ButtonOf(Box, "_positiveButton"));

            // Accepting refills the places at once: Top1 draws again from Unlocked, the fixed
            // place Bot2 gets Type1 back, and each listed place has its update time moved to the
            // reset moment or later.
            Assert.Contains(Shown(Top1), Unlocked);
            Assert.Equal(Type1, Shown(Bot2));
            Assert.All(new[] { Top1, Top2, Top3, Top4, Bot2, Bot4, Bot6 }, slot => Assert.True(ShopUtils.GetSlotState(slot).UpdateTime >= before));
        }

        [Fact]
        public void ThePremiumShopButtonOpensThePremiumPurchases()
        {
            Launch(Shop);
            Button("_premShopButton");
            var dialog = Find<PremPurchasesDialog>();
            // The premium purchases dialog is expected to hold exactly one localized entry.
            var reactor = Assert.Single(dialog.GetComponentsInChildren<LocalizedText>());
            Assert.Equal("Nuclear reactor", reactor.GetComponent<Text>().text);
            Click(reactor.GetComponentInChildren<Button>());
            Assert.Equal(new[] { "Error: billing_unavailable" }, Toasts());
            Assert.False(BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NuclearReactor));
            Assert.NotNull(Find<PremPurchasesDialog>());

            StaticContainer.PremPurchaseHelper.PaysForTests = true;
            Click(reactor.GetComponentInChildren<Button>());
            Assert.True(dialog == null);
            Assert.True(BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NuclearReactor));
            Assert.Equal("Nuclear reactor", TextOf(Find<PremPurchaseCompletedDialog>(), "_nameText"));
            // The purchase must still show once the home scene is loaded, and there the
            // electricity counter image is white.
            LoadScene(GameScenes.Home);
            Assert.Equal(Color.white, Find<ElectricityCounterView>().GetComponent<Image>().color);
        }

        [Fact]
        public void PlacesRerollAfterTheirIntervalFromTheLaterOfRerollAndPurchase()
        {
            Launch(Shop);
            long now = DateTime.UtcNow.Ticks, minute = TimeSpan.TicksPerMinute;
            // Empties a place and backdates its update time, and its redeem time unless redeemAgo
            // is 0, by whole minutes before reloading.
            void Set(ShopSlot slot, long updateAgo, long redeemAgo)
            {
                var state = ShopUtils.GetSlotState(slot);
                state.FarmType = None;
                state.UpdateTime = now - updateAgo * minute;
                state.RedeemTime = redeemAgo > 0 ? now - redeemAgo * minute : 0;
                ShopUtils.SaveSlotState(state);
            }
            // Top1 (59 minutes) stays empty and Top2 (61) rerolls, so the top interval is over 59
            // and at most 61 minutes.
            Set(Top1, 59, 0);
            Set(Top2, 61, 0);
            // Top3 and Top4 each count from their later stamp, 30 minutes ago, so both stay empty.
            Set(Top3, 180, 30);
            Set(Top4, 30, 180);
            // Bot2 (23 hours) stays empty and Bot4 (25 hours) refills, while Bot6 counts from its
            // 23-hour-old redeem time and stays empty.
            Set(Bot2, 23 * 60, 0);
            Set(Bot4, 25 * 60, 0);
            Set(Bot6, 25 * 60, 23 * 60);

            LoadScene(Shop);

            Assert.All(new[] { Top1, Top3, Top4, Bot2, Bot6 }, slot => Assert.Equal(None, Shown(slot)));
            Assert.Contains(Shown(Top2), Unlocked);
            Assert.Equal(Type2, Shown(Bot4));
        }

        [Fact]
        public void Top5AndTop6ShowTheFirstLockedTypesThenRerollAmongTheUnlocked()
        {
            Launch(Shop);
            void Purchased(int upTo)
            {
                // Purchase flags are written straight into saved data for types 1 to upTo, and the
                // scene is reloaded so the shop reads them.
                for (int type = 1; type <= upTo; type++)
                {
                    BitcoinStaticContainer.BitcoinDataHelper.SetLong("InventoryUtils_purchased_" + type, 1);
                }
                LoadScene(Shop);
            }

            // With types 1 to 8 marked bought, both Top5 and Top6 show Type10.
            Purchased(8);
            Assert.Equal(Type10, Shown(Top5));
            Assert.Equal(Type10, Shown(Top6));

            // Once type 9 is also marked bought, both places draw from Type5 to Type7 instead.
            Purchased(9);
            Assert.Contains(Shown(Top5), new[] { Type5, Type6, Type7 });
            Assert.Contains(Shown(Top6), new[] { Type5, Type6, Type7 });
            CurrencyUtils.AddMoneyCount(100000);
            // The added money covers the purchase, and after a reload the bought place stays
            // empty.
            Buy(Top5);
            LoadScene(Shop);
            Assert.Equal(None, Shown(Top5));
        }
    }
}
