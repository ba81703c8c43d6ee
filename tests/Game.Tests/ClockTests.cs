/*
 * Tests of the farm game clock. Pass moves the stored last-update time back, as if that much wall
 * time had passed, and the tests then check how much the game timer grows: in full while in focus,
 * a tenth out of focus or while closed. They also check that it only updates on its periodic save
 * and never goes back.
 */
using System;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.Example;
using UnityEngine;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class ClockTests : GameTest
    {
        private const long Hour = TimeSpan.TicksPerHour;

        private static long GameTime => BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer();

        /// <summary>
        /// A negative value moves the stored time forward, which behaves like the system clock
        /// being set back.
        /// </summary>
        private static void Pass(long ticks)
        {
            var data = BitcoinStaticContainer.BitcoinDataHelper;
            data.SetPrefLong("FarmTimeKeeper_update_time", data.GetPrefLongValue("FarmTimeKeeper_update_time") - ticks);
        }

        private static void AssertGrew(long before, long expected)
        {
            // Allows up to one extra second for real time spent while the test runs.
            Assert.InRange(GameTime - before, expected, expected + TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// Simulates closing and restarting the game: quit, shift the saved time, reset the engine,
        /// register the scenes again and launch.
        /// </summary>
        private void CloseFor(long ticks)
        {
            EngineHost.Quit();
            Pass(ticks);
            EngineHost.Reset();
            GameScenes.Register();
            Launch();
        }

        [Fact]
        public void GameTimeRunsFullInFocusAndAtATenthOutOfFocusAndWhileClosed()
        {
            Launch();
            long time = GameTime;
            Assert.InRange(time, 1, TimeSpan.TicksPerSecond);

            Pass(Hour);
            EngineHost.SendFocus(false);
            AssertGrew(time, Hour);

            time = GameTime;
            Pass(Hour);
            EngineHost.SendFocus(true);
            AssertGrew(time, Hour / 10);

            time = GameTime;
            CloseFor(Hour);
            AssertGrew(time, Hour / 10);
        }

        [Fact]
        public void ClockSavesEveryFiveSecondsAndClosesEachPeriodByFocus()
        {
            Launch();
            long time = GameTime;
            Pass(Hour);
            // Four frames leave the timer unchanged. Only after two more frames does the hour
            // passed appear.
            EngineHost.RunFrame(4);
            AssertGrew(time, 0);
            EngineHost.RunFrame(2);
            AssertGrew(time, Hour);

            EngineHost.SendFocus(false);
            time = GameTime;
            Pass(Hour);
            EngineHost.RunFrame(6);
            AssertGrew(time, Hour / 10);
            Pass(Hour);
            CloseFor(0);
            AssertGrew(time, Hour / 5);
        }

        [Fact]
        public void ClockSetBackNeverTurnsGameTimeBack()
        {
            Launch();
            long saved = BitcoinStaticContainer.BitcoinDataHelper.GetPrefLongValue("FarmTimeKeeper_timer");
            Pass(-Hour);
            EngineHost.SendFocus(false);
            AssertGrew(saved, 0);
        }
    }
}
