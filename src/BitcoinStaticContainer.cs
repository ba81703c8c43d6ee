/*
 * Sets up game-wide services on startup. Awake publishes the components required on the same
 * GameObject through static fields, and Start applies one-time first-run state and may show the
 * rate prompt. Flags and counters persist through DataHelper keys, so the starting money and the
 * first-run time are each applied once per stored data.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.App.Tutorial;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using System;
using UnityEngine;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.PremShop;

namespace Branovia.BitcoinDealer.App
{
    [RequireComponent(typeof(BitcoinDataHelper))]
    [RequireComponent(typeof(GameOptions))]
    [RequireComponent(typeof(PremFeaturesState))]
    [RequireComponent(typeof(FarmTimeKeeper))]
    [RequireComponent(typeof(FarmsController))]
    public class BitcoinStaticContainer : StaticContainer
    {

        private const string StartMoneyApplied = "StaticContainer_start_money_applied";

        private const string FirstRunTime = "StaticContainer_start_time";

        /// <summary>
        /// Casts the inherited DataHelper, so reading this throws InvalidCastException if that
        /// helper is not a BitcoinDataHelper.
        /// </summary>
        public static BitcoinDataHelper BitcoinDataHelper {
            get {
                return (BitcoinDataHelper) DataHelper;
            }
        }

        private const string RateQuestionCounterPref =
            "BitcoinCommonScene_rate_counter";


        public static GameOptions GameOptions;
        public static PremFeaturesState PremFeaturesState;
        public static FarmTimeKeeper FarmTimeKeeper;
        public static FarmsController FarmsController;

        protected override void Awake()
        {
            base.Awake();
            // A Redundant instance returns before the assignments below, leaving the static fields
            // unchanged.
            if (Redundant)
            {
                return;
            }
            GameOptions = GetComponent<GameOptions>();
            PremFeaturesState = GetComponent<PremFeaturesState>();
            FarmTimeKeeper = GetComponent<FarmTimeKeeper>();
            FarmsController = GetComponent<FarmsController>();
        }

        protected override void Start()
        {
            base.Start();
            // Money is granted only when the flag is unset and the balance is zero. With flag 0
            // and balance 0, the player gets 5000 and the flag becomes 1, so later starts skip
            // this block.
            if (DataHelper.GetLong(StartMoneyApplied) == 0
                && CurrencyUtils.GetMoneyCount() == 0)
            {
                DataHelper.SetLong(StartMoneyApplied, 1);
                CurrencyUtils.AddMoneyCount(5000);
                Messenger.Broadcast("MessengerKeys_money_count_changed");
            }
            if (DataHelper.GetLong(FirstRunTime) == 0)
            {
                // Stored in UTC ticks, and GetFirstRunTime returns 0 until this line has run.
                DataHelper.SetLong(FirstRunTime, DateTime.UtcNow.Ticks);
            }
            if (TaskUtils.IsTaskCompleted(Task.Finish) && BitcoinDataHelper.GetLong(RateQuestionCounterPref) >= 0)
            {
                // The counter rises on every start once the Finish task is done. The test count %
                // 10 == 1 shows the prompt on the 1st, 11th and 21st start, and so on.
                long count = BitcoinDataHelper.AppendLong(RateQuestionCounterPref, 1);
                if (count % 10 == 1)
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowRateDialog(delegate()
                    {
                        // Setting -1 fails the >= 0 check above, so after a positive answer the
                        // prompt is never shown again.
                        BitcoinDataHelper.SetLong(RateQuestionCounterPref, -1);
                        Application.OpenURL("https://play.google.com/store/apps/details?id=net.branovia.cryptodealer");
                    });
                }
            }
        }

        public static long GetFirstRunTime()
        {
            return DataHelper.GetLong(FirstRunTime);
        }

        protected override void OnApplyPurchase(string sku)
        {
            base.OnApplyPurchase(sku);
            PremPurchaseUtils.ApplyPurchase(sku);
        }

    }
}
