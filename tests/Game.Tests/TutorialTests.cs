/*
 * Tests drive the tutorial through the shop and home scenes and check which click-task view is
 * shown after each step. Views are read by name from every live ClickTaskView, and an empty string
 * means none is shown. One test plays the real flow of buying, placing and switching currency,
 * then relaunches to check the rating dialog. Others check that the task controller ignores events
 * out of order, where its click view and hole end up around an anchor, and when the auto clicker
 * swaps its images.
 */
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.App.Tutorial;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class TutorialTests : GameTest
    {
        /// <summary>
        /// The constructor registers the scenes so each test instance can launch the shop without
        /// further setup.
        /// </summary>
        public TutorialTests() => RegisterScenes();

        protected override void RegisterScenes() => ShopTests.RegisterShop();

        /// <summary>
        /// Joins the names of all live task views with commas, so one assertion checks both which
        /// views are shown and how many.
        /// </summary>
        private static string ShownViews() => string.Join(",", Object.FindObjectsOfType<ClickTaskView>().Select(view => view.name));

        /// <summary>
        /// Reads a private field by name and casts it to T; a wrong T fails at the cast rather than
        /// returning null.
        /// </summary>
        private static T Get<T>(Component owner, string field) => (T) Field(owner, field);

        [Fact]
        public void TheTutorialFollowsBuyingPlacingAndCurrencyThenTheStartAsksForARating()
        {
            Launch(ShopTests.Shop);
            Assert.Equal("TaskViewBuyFarm", ShownViews());
            ShopTests.ClickSlot(ShopSlot.Bot2);
            Click(ButtonOf(Find<ShopConfirmDialog>(), "_buyButton"));
            // The purchase finishes the BuyFarm step, so no task view is left in the shop.
            Assert.Equal("", ShownViews());

            LoadScene(GameScenes.Home);
            Assert.Equal("TaskViewApplyFarm", ShownViews());
            // Only the farm in slot 1 is clicked; Single throws if no farm view, or more than one,
            // has that slot.
            Click(ButtonOf(Object.FindObjectsOfType<FarmView>().Single(view => view.Slot == 1), "_button"));
            Click(ButtonOf(Find<InventoryFarmView>(), "_button"));
            Assert.Equal("", ShownViews());

            Click(Find<StatsButton>().GetComponent<Button>());
            // Two frames pass so the stats dialog can build its currency views before they are
            // searched.
            EngineHost.RunFrames(2);
            Click(ButtonOf(Dialogs.GetComponentsInChildren<StatsCurrencyView>()
                .Single(view => (Currency) Field(view, "_currency") == Currency.Ethereum), "_iconImageButton"));
            // Picking Ethereum in the stats dialog completes the last step and marks Finish as
            // done.
            Assert.True(TaskUtils.IsTaskCompleted(Task.Finish));

            // The rating dialog is asserted only after a relaunch, once Finish has been saved as
            // completed.
            Relaunch();
            var rate = Find<ThreeButtonDialog>();
            Assert.Equal("Rate the game", TextOf(rate, "_titleText"));
            Click(ButtonOf(rate, "_positiveButton"));
            Assert.Contains(EngineHost.Log, line => line.Contains("play.google.com"));
        }

        [Fact]
        public void TasksCompleteOnlyInTheirOrderAndShowTheCurrentStepsView()
        {
            Launch();
            var tasks = new[] { Task.BuyFarm, Task.ApplyFarm, Task.ChangeCurrency };
            foreach (var task in tasks)
            {
                // One anchor is made per task, tagged through its private _task field, so each
                // step's view has a place to show.
                GameScenes.New<TaskAnchor>("Anchor" + task, anchor => EngineHost.SetField(anchor, "_task", task));
            }
            var controller = GameScenes.AddTaskController(tasks);
            EngineHost.RunFrame();
            Assert.Equal("TaskViewBuyFarm", ShownViews());

            // These events arrive before BuyFarm is done, so the shown view must stay on the first
            // step.
            controller.OnCurrencyChanged(Currency.Bitcoin);
            controller.OnFarmApplied(FarmType.Type1);
            Assert.Equal("TaskViewBuyFarm", ShownViews());
            controller.OnFarmPurchased(FarmType.Type1);
            Assert.Equal("TaskViewApplyFarm", ShownViews());
            controller.OnCurrencyChanged(Currency.Bitcoin);
            controller.OnFarmApplied(FarmType.Type1);
            Assert.Equal("TaskViewChangeCurrency", ShownViews());
            // Finish stays open until the last listed task, ChangeCurrency, completes.
            Assert.False(TaskUtils.IsTaskCompleted(Task.Finish));
            controller.OnCurrencyChanged(Currency.Bitcoin);
            Assert.Equal("", ShownViews());
            Assert.True(TaskUtils.IsTaskCompleted(Task.Finish));
        }

        /// <summary>
        /// Each row gives the anchor x, the expected button x scale and the expected hole x. At
        /// anchor 10 the button is flipped to -1 and the hole stays at 10; at -10 the scale is 1
        /// and the hole moves to -9.5.
        /// </summary>
        [Theory]
        [InlineData(10f, -1f, 10f)]
        [InlineData(-10f, 1f, -9.5f)]
        public void TheClickViewSitsOnItsAnchorWithAHoleOfAtLeast3By2_4(float anchorX, float buttonScaleX, float holeX)
        {
            Launch();
            GameScenes.New<TaskAnchor>("Anchor", anchor => anchor.transform.position = new Vector3(anchorX, 5, 0));
            var view = Get<TaskItem[]>(GameScenes.AddTaskController(Task.BuyFarm), "_taskItems")[0].View;
            var button = Get<Button>(view, "_actionButton").transform;
            var hole = (RectTransform) Get<Image>(view, "_holeImage").transform;
            // The hole is parented to the button and given a scaled size of 5 times 0.5 by 2,
            // which is 2.5 by 2.
            hole.SetParent(button, false);
            hole.sizeDelta = new Vector2(5, 2);
            hole.localScale = new Vector3(0.5f, 1, 1);
            EngineHost.RunFrames(2);

            Assert.Equal(new Vector3(anchorX, 5, 0), button.position);
            // The button takes the hole's scaled size of 2.5 by 2, while the hole itself grows to
            // 6 by 2.4.
            Assert.Equal(new Vector2(2.5f, 2), ((RectTransform) button).sizeDelta);
            Assert.Equal(buttonScaleX, button.localScale.x);
            Assert.Equal(holeX, hole.position.x, 3);
            Assert.Equal(5, hole.position.y, 3);
            Assert.Equal(6, hole.sizeDelta.x, 3);
            Assert.Equal(2.4, hole.sizeDelta.y, 3);
        }

        [Fact]
        public void AnActiveAutoClickerSwapsItsImagesEveryInterval()
        {
            Launch();
            var clicker = new GameObject("Clicker");
            clicker.SetActive(false);
            var auto = clicker.AddComponent<AutoClicker>();
            EngineHost.FillChildren(auto);
            // With a 0.5 second interval, 0.3 seconds leaves the images as they are, and a further
            // 0.3 (0.6 in total) swaps them once.
            EngineHost.SetField(auto, "_interval", 0.5f);
            string Shown() => Get<Image>(auto, "_upImage").gameObject.activeSelf + "," + Get<Image>(auto, "_downImage").gameObject.activeSelf;

            auto.SetActive(true);
            Assert.Equal("True,False", Shown());
            EngineHost.RunFrame(0.3f);
            Assert.Equal("True,False", Shown());
            EngineHost.RunFrame(0.3f);
            Assert.Equal("False,True", Shown());
            // Another 0.6 seconds passes the next interval and swaps the images back.
            EngineHost.RunFrame(0.6f);
            Assert.Equal("True,False", Shown());
            // After deactivation, more time swaps nothing, both flags read false and the up image
            // is shown.
            auto.SetActive(false);
            EngineHost.RunFrame(0.6f);
            Assert.False(auto.Active || clicker.activeSelf);
            Assert.Equal("True,False", Shown());
        }
    }
}
