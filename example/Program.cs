using System;
using System.Globalization;
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;

namespace Branovia.BitcoinDealer.Example
{
    /// <summary>
    /// Starts the game as the host would: the first scene with its persistent container object, a few
    /// frames, then the home scene; prints what the player has and which dialogs opened, and quits.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            GameScenes.Register();
            EngineHost.LoadScene(GameScenes.Start);
            EngineHost.RunFrames(3);
            EngineHost.LoadScene(GameScenes.Home);
            EngineHost.RunFrames(3);

            Console.WriteLine("Money: " + CurrencyUtils.GetMoneyCount().ToString("N0", CultureInfo.InvariantCulture));
            foreach (var currency in CurrencyItem.Cryptocurrencies)
            {
                Console.WriteLine(currency + ": " + CurrencyUtils.GetCurrencyCount(currency));
            }
            Console.WriteLine("First run: " + new DateTime(BitcoinStaticContainer.GetFirstRunTime(), DateTimeKind.Utc)
                .ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + " UTC");
            var dialogs = UnityEngine.Object.FindObjectsOfType<Dialog>().Select(dialog => dialog.name).ToArray();
            Console.WriteLine("Dialogs opened: " + (dialogs.Length > 0 ? string.Join(", ", dialogs) : "none"));

            EngineHost.Quit();
        }
    }
}
