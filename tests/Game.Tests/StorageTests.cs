/*
 * Tests of the storage scene: a horizontally scrolling row of screens made of bought rooms and a
 * closing tail, with indicator dots, a room purchase button, and farm views that exist only for
 * rooms beside the current screen. BuildStorage gives each room StorageRoom.FarmsCount farm views,
 * and LoadStorage changes the saved room count and reloads. Press, Swipe and indicator clicks each
 * run 30 frames so the scroll finishes before positions and Marks are checked.
 */
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Storage;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class StorageTests : GameTest
    {
        public StorageTests() => RegisterScenes();

        protected override void RegisterScenes()
        {
            // The storage computer scene is registered as well because the pc button loads it.
            EngineHost.RegisterScene("Storage", BuildStorage);
            EngineHost.RegisterScene("StorageComp", () => GameScenes.BuildFarmScene(Location.StorageComp, 1, 0));
        }

        private static void BuildStorage()
        {
            // The room object is moved under the scrolling parent so it moves with the screens,
            // and its farm views get base slots 1 to FarmsCount, which the scene maps to real
            // slots per room.
            GameScenes.New<BitcoinCommonScene>("Scene", s => EngineHost.SetField(s, "_location", Location.Storage));
            GameScenes.New<FarmViewsController>("FarmViews");
            GameScenes.AddSpriteContainers();
            GameScenes.AddTaskController();
            GameScenes.New<StorageScene>("Storage", scene =>
            {
                var room = (GameObject) Field(scene, "_roomObject");
                room.transform.SetParent(((Component) Field(scene, "_parentObject")).transform, false);
                room.AddComponent<StorageRoom>();
                for (int slot = 1; slot <= StorageRoom.FarmsCount; slot++)
                {
                    // The lambda may run after the loop has moved on, so it captures this
                    // per-iteration copy rather than the loop variable.
                    int baseSlot = slot;
                    GameScenes.New<FarmView>("FarmView" + slot, v => EngineHost.SetField(v, "_baseSlot", baseSlot))
                        .transform.SetParent(room.transform, false);
                }
                // The screen indicator list needs an item prefab to create one dot per screen.
                EngineHost.SetField(Field(scene, "_screenIndicators"), "_itemPrefab", GameScenes.Prefab<StorageScreenIndicator>());
            });
        }

        private static StorageScene Scene => Find<StorageScene>();

        private static bool Shown(Component owner, string field) => ((Component) Field(owner, field)).gameObject.activeSelf;

        private static StorageScreenIndicator[] Dots => Scene.GetComponentsInChildren<StorageScreenIndicator>();

        /// <summary>One mark per indicator: o current, x tail, . other.</summary>
        private static string Marks => string.Concat(Dots.Select(d =>
            Shown(d, "_highlightImage") ? 'o' : Shown(d, "_blockedImage") ? 'x' : '.'));

        /// <summary>
        /// Each screen shifts the parent by -15.5, so screen index 2 sits at -31 and index 3 at
        /// -46.5.
        /// </summary>
        private static float ParentX => ((Component) Field(Scene, "_parentObject")).transform.position.x;

        /// <summary>
        /// Screen numbers of the StorageRoom objects that currently exist, sorted.
        /// </summary>
        private static int[] Rooms => Object.FindObjectsOfType<StorageRoom>().Select(r => r.ScreenNumber).OrderBy(n => n).ToArray();

        /// <summary>
        /// Slots of the FarmView objects that currently exist, sorted.
        /// </summary>
        private static int[] Slots => Object.FindObjectsOfType<FarmView>().Select(v => v.Slot).OrderBy(n => n).ToArray();

        private static void LoadStorage(int rooms)
        {
            // The difference between the wanted and current room counts is appended to the saved
            // value, then the scene is reloaded to read it.
            BitcoinStaticContainer.BitcoinDataHelper.AppendLong("StorageUtils_screen", rooms - StorageUtils.GetRoomsCount());
            LoadScene("Storage");
        }

        private static void Press(string button)
        {
            Click(ButtonOf(Scene, button));
            EngineHost.RunFrames(30);
        }

        private static void Swipe(float dx, float dy = 0)
        {
            // The press holds for one frame before release. A negative dx moves toward later
            // screens, and a positive dx toward earlier ones.
            EngineHost.SetMouse(new Vector3(400, 300), true);
            EngineHost.RunFrame();
            EngineHost.SetMouse(new Vector3(400 + dx, 300 + dy), false);
            EngineHost.RunFrames(30);
        }

        private static string BuyRoom()
        {
            Click(ButtonOf(Scene, "_buyRoomButton"));
            // Returns the confirm message after accepting it, so callers can check the price
            // wording.
            var dialog = Dialogs.GetComponentInChildren<ThreeButtonDialog>();
            string message = TextOf(dialog, "_messageText");
            Click(ButtonOf(dialog, "_positiveButton"));
            return message;
        }

        [Fact]
        public void OnlyRoomsBesideTheCentreScreenAreLiveWithTheirRoomsSlots()
        {
            Launch();
            BitcoinStaticContainer.BitcoinDataHelper.AppendLong("StorageUtils_screen", 3);
            Relaunch("Storage");
            var farm = ShopUtils.CreateNewFarm(FarmType.Type2);
            InventoryUtils.AddFarm(farm);
            BitcoinStaticContainer.FarmsController.SetFarmToSlot(94, farm);

            Assert.Equal(new[] { 1 }, Rooms);
            // Each room has 25 slots, from 20 for room 1, so room r covers 20 + 25(r - 1) to 44 +
            // 25(r - 1), and room 3 covers 70 to 94.
            Assert.Equal(Enumerable.Range(20, 25), Slots);
            Press("_rightButton");
            Press("_rightButton");
            Assert.Equal(new[] { 1, 2, 3 }, Rooms);
            Assert.Equal(Enumerable.Range(20, 75), Slots);
            Press("_rightButton");
            Press("_rightButton");
            Assert.Equal(new[] { 3 }, Rooms);
            Assert.Equal(Enumerable.Range(70, 25), Slots);
            var shown = Object.FindObjectsOfType<FarmView>().Where(v => Shown(v, "_farmImage")).ToArray();
            // Slot 94 is the last of room 3, so its view has base slot 25 and shows the Type2
            // model.
            Assert.Equal(94, shown.Single().Slot);
            Assert.Equal(25, shown[0].BaseSlot);
            Assert.Equal("FarmSample2(Clone)", ((GameObject) Field(shown[0], "_farmObject")).name);
        }

        [Fact]
        public void BuyingRoomsTakesTheRisingPriceUntilTheMoneyRunsOut()
        {
            Launch();
            CurrencyUtils.AddMoneyCount(395000);
            LoadScene("Storage");
            Assert.Equal("$100,000", TextOf(Scene, "_cleanRoomPriceText"));

            // The prices run 100,000, then 150,000, then 250,000, each the sum of the two before
            // it.
            Assert.Equal("Clear the next room for $100,000?", BuyRoom());
            Assert.Equal(300000, CurrencyUtils.GetMoneyCount());
            Assert.Equal(new[] { 1 }, Rooms);
            Assert.Equal("$150,000", TextOf(Scene, "_cleanRoomPriceText"));
            // With one room bought the tail sits at 31, two screens of 15.5, and a second room
            // moves it to 46.5.
            Assert.Equal(31f, ((GameObject) Field(Scene, "_tailObject")).transform.localPosition.x);
            BuyRoom();
            BuyRoom();

            Assert.Equal(150000, CurrencyUtils.GetMoneyCount());
            Assert.Equal(2, StorageUtils.GetRoomsCount());
            // Only 150,000 is left against a 250,000 price, so the third purchase toasts and
            // closes the dialog.
            Assert.Equal(new[] { "Not enough money" }, Toasts());
            Assert.False(Dialogs.HasActiveDialog());
            Assert.Equal("$250,000", TextOf(Scene, "_cleanRoomPriceText"));
            Assert.Equal(46.5f, ((GameObject) Field(Scene, "_tailObject")).transform.localPosition.x);
            Assert.Equal("o..x", Marks);
            // Slot 69, the last of room 2, exists but is empty, while slot 70 in unbought room 3
            // is not a key at all.
            Assert.Null(BitcoinStaticContainer.FarmsController.GetFarm(69));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => BitcoinStaticContainer.FarmsController.GetFarm(70));
        }

        [Fact]
        public void ButtonsSwipesAndIndicatorsMoveBetweenScreens()
        {
            Launch();
            LoadStorage(2);
            // Two rooms give three screens and the tail, and the current screen is marked o and
            // the tail x.
            Assert.Equal("o..x", Marks);

            Press("_rightButton");
            Assert.Equal(".o.x", Marks);
            Swipe(-200);
            Assert.Equal("..ox", Marks);
            Assert.Equal(-31f, ParentX);
            // Clicking the tail's dot jumps straight to it.
            Click(ButtonOf(Dots[3], "_button"));
            EngineHost.RunFrames(30);
            Assert.Equal("...o", Marks);
            Assert.Equal(-46.5f, ParentX);
            Press("_leftButton");
            Assert.Equal("..ox", Marks);
            Assert.Equal(-31f, ParentX);
        }

        [Fact]
        public void PcButtonGoesToTheStorageComputer()
        {
            Launch("Storage");
            Click(ButtonOf(Scene, "_pcButton"));
            EngineHost.RunFrame();
            Assert.Equal(Location.StorageComp, Find<BitcoinCommonScene>().Location);
        }

        [Fact]
        public void RoomPriceFollowsFibonacciUpToTheMaximumRooms()
        {
            Launch();
            LoadStorage(41);
            // The price of the next room is shown in full even at this size.
            Assert.Equal("$35,070,436,650,000", TextOf(Scene, "_cleanRoomPriceText"));
            Assert.True(Shown(Scene, "_buyRoomButton"));

            LoadStorage(50);
            // Past the maximum, the price text reports completion and the buy button hides.
            Assert.Equal("All rooms are cleared", TextOf(Scene, "_cleanRoomPriceText"));
            Assert.False(Shown(Scene, "_buyRoomButton"));
            Assert.Equal(44, Dots.Length);
            // There are 44 dots in all, and the tail at 666.5 is 43 screens of 15.5.
            Assert.Equal(666.5f, ((GameObject) Field(Scene, "_tailObject")).transform.localPosition.x);
        }

        [Fact]
        public void ScreensStopAtTheFirstScreenAndTheTail()
        {
            Launch();
            LoadStorage(1);
            // The first screen hides the left button, and a swipe toward earlier screens does not
            // move it.
            Assert.False(Shown(Scene, "_leftButton"));
            Swipe(200);
            Assert.Equal("o.x", Marks);
            Assert.Equal(0f, ParentX);

            Press("_rightButton");
            Press("_rightButton");
            // At the tail the right button hides, but a swipe back still returns to the screen
            // before it.
            Assert.False(Shown(Scene, "_rightButton"));
            Swipe(-200);
            Assert.Equal("..o", Marks);
            Assert.Equal(-31f, ParentX);
        }

        [Fact]
        public void OnlyALongSidewaysSwipeWithNoDialogMoves()
        {
            Launch();
            LoadStorage(2);
            Press("_rightButton");
            Press("_rightButton");

            Swipe(200);
            Assert.Equal(".o.x", Marks);
            // A 40-pixel swipe is too short, and a 100-pixel sideways move with 150 vertical does
            // not count as a sideways swipe, so neither one moves.
            Swipe(-40);
            Swipe(-100, 150);
            Assert.Equal(".o.x", Marks);
            // An open dialog blocks swiping until it is closed.
            Click(ButtonOf(Scene, "_buyRoomButton"));
            Swipe(-200);
            Assert.Equal(".o.x", Marks);
            Click(ButtonOf(Dialogs.GetComponentInChildren<ThreeButtonDialog>(), "_negativeButton"));
            Swipe(-200);
            Assert.Equal("..ox", Marks);
        }
    }
}
