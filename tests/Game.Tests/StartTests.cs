/*
 * Tests of what happens at startup across launches: the start money grant, the stored first-run
 * time, the rate prompt after the tutorial, and a second static container in a later scene. Launch
 * and Relaunch come from GameTest and keep saved data between launches, which the repeated-launch
 * checks depend on. RateDialog returns the open three-button dialog or null and asserts its title,
 * so any other dialog of that kind fails the test instead of counting as a prompt.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Tutorial;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class StartTests : GameTest
    {
        /// <summary>
        /// This is the log line the engine host records when the game opens the store page, and
        /// accepting the prompt must produce it.
        /// </summary>
        private const string StoreUrl = "OpenURL: https://play.google.com/store/apps/details?id=net.branovia.cryptodealer";

        private static ThreeButtonDialog RateDialog()
        {
            var dialog = Find<ThreeButtonDialog>();
            if (dialog != null)
            {
                Assert.Equal("Rate the game", TextOf(dialog, "_titleText"));
            }
            return dialog;
        }

        [Fact]
        public void FirstLaunchGrantsStartMoneyOnceAndKeepsTheFirstRunTime()
        {
            Launch();
            long firstRun = BitcoinStaticContainer.GetFirstRunTime();
            // A fresh launch grants 5000, and a later relaunch must neither grant it again nor
            // replace the first-run time.
            Assert.Equal(5000, CurrencyUtils.GetMoneyCount());
            Assert.True(firstRun > 0);

            Relaunch();

            Assert.Equal(5000, CurrencyUtils.GetMoneyCount());
            Assert.Equal(firstRun, BitcoinStaticContainer.GetFirstRunTime());
        }

        [Fact]
        public void AfterTheTutorialTheRatePromptOpensTheStoreAndNeverReturns()
        {
            Launch();
            // Until Task.Finish is completed, no prompt appears.
            Assert.True(RateDialog() == null);
            TaskUtils.SetTaskCompleted(Task.Finish);

            Relaunch();
            Click(ButtonOf(RateDialog(), "_positiveButton"));

            Assert.Contains(StoreUrl, EngineHost.Log);
            Assert.True(RateDialog() == null);
            // Launches 2 to 21 cover the points where the prompt would otherwise repeat, and once
            // accepted it never does.
            for (int launch = 2; launch <= 21; launch++)
            {
                Relaunch();
                Assert.True(RateDialog() == null);
            }
        }

        [Fact]
        public void SecondContainerInALaterSceneIsRedundantAndChangesNothing()
        {
            Launch();
            TaskUtils.SetTaskCompleted(Task.Finish);
            var dataHelper = BitcoinStaticContainer.BitcoinDataHelper;
            var timeKeeper = BitcoinStaticContainer.FarmTimeKeeper;
            long firstRun = BitcoinStaticContainer.GetFirstRunTime();
            // Emptying the purse and clearing the applied flag means that a second container which
            // ran its start-up steps would grant money again.
            CurrencyUtils.AddMoneyCount(-5000);
            dataHelper.SetLong("StaticContainer_start_money_applied", 0);

            LoadScene(GameScenes.Start);
            // Two frames give the new scene's components time to run their start-up code before
            // the checks.
            EngineHost.RunFrames(2);

            Assert.Single(Object.FindObjectsOfType<BitcoinStaticContainer>());
            Assert.Same(dataHelper, BitcoinStaticContainer.BitcoinDataHelper);
            Assert.Same(timeKeeper, BitcoinStaticContainer.FarmTimeKeeper);
            Assert.Equal(0, CurrencyUtils.GetMoneyCount());
            Assert.Equal(firstRun, BitcoinStaticContainer.GetFirstRunTime());
            // The rate counter stays at 0, so the redundant container does not count a launch
            // either.
            Assert.Equal(0, dataHelper.GetLong("BitcoinCommonScene_rate_counter"));
            Assert.True(RateDialog() == null);
        }

        [Fact]
        public void StartMoneyNeedsBothAnEmptyPurseAndNoEarlierGrant()
        {
            Launch();
            // The purse is empty but the grant flag is set, so no money is granted.
            CurrencyUtils.AddMoneyCount(-5000);
            Relaunch();
            Assert.Equal(0, CurrencyUtils.GetMoneyCount());

            // The flag is cleared but the purse holds 100, so again nothing is added.
            BitcoinStaticContainer.BitcoinDataHelper.SetLong("StaticContainer_start_money_applied", 0);
            CurrencyUtils.AddMoneyCount(100);
            Relaunch();
            Assert.Equal(100, CurrencyUtils.GetMoneyCount());
        }

        [Fact]
        public void RatePromptComesOnEveryTenthLaunchAfterTheTutorialUntilAccepted()
        {
            Launch();
            Relaunch();
            // Launches before the tutorial ends do not advance the rate counter.
            Assert.Equal(0, BitcoinStaticContainer.BitcoinDataHelper.GetLong("BitcoinCommonScene_rate_counter"));
            TaskUtils.SetTaskCompleted(Task.Finish);

            var prompted = new List<int>();
            for (int launch = 1; launch <= 21; launch++)
            {
                Relaunch();
                if (RateDialog() != null)
                {
                    prompted.Add(launch);
                }
            }

            // The prompt is never accepted here, so it returns every ten launches, starting with
            // the first one after the tutorial.
            Assert.Equal(new[] { 1, 11, 21 }, prompted);
        }
    }
}
