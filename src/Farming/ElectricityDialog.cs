/*
 * Presents and settles the electricity bill for one meter. Setup must run before the dialog is
 * used. It takes a snapshot of the unpaid micro-watt-hours and fills in the readings, consumption,
 * price per kWh and total. Pay charges money, moves the paid energy from the used to the paid
 * counter and updates the pay time. In forced mode the dialog cannot be closed and pays as much as
 * cash allows. Otherwise it needs the full sum or shows a toast.
 */
using UnityEngine;
using UnityEngine.UI;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.Utils;
using Branovia.BitcoinDealer.Library.View;
using System;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class ElectricityDialog: Dialog
    {
        [SerializeField]
        private LocalizedText _prevValueText;
        [SerializeField]
        private LocalizedText _currValueText;
        [SerializeField]
        private LocalizedText _consumedText;
        [SerializeField]
        private LocalizedText _costText;
        [SerializeField]
        private LocalizedText _payForMonthText;
        [SerializeField]
        private LocalizedText _summText;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private Button _payButton;

        /// <summary>
        /// Pay uses this snapshot rather than re-reading the counter, so energy metered while the
        /// dialog is open stays in the used counter for the next bill.
        /// </summary>
        private ObusfactedLong _countToPayMicroWH;
        private ElectricityUtils.CounterType _counterType;
        /// <summary>
        /// While set, the overridden Hide does nothing, so only a forced Pay can close the dialog.
        /// </summary>
        private bool _forced;

        protected override void Start()
        {
            base.Start();
            _cancelButton.onClick.AddListener(Hide);
            _payButton.onClick.AddListener(Pay);
        }

        public void Setup(ElectricityUtils.CounterType counterType, bool forced)
        {
            _counterType = counterType;
            _forced = forced;
            // Forced mode hides both dismiss buttons; the pay button is the only way out.
            _closeButton.gameObject.SetActive(!forced);
            _cancelButton.gameObject.SetActive(!forced);
            // Micro-watt-hour values are divided by MicroInOne with integer division, so readings
            // truncate; a paid count of 2,500,000 shows as 2.
            _prevValueText.SetText
                ("ElectricityDialog_w_format", ElectricityUtils.GetPaidCount(_counterType) / ElectricityUtils.MicroInOne);
            _countToPayMicroWH = new ObusfactedLong(ElectricityUtils.GetUsedCountMicroWH(_counterType));
            _currValueText.SetText
                ("ElectricityDialog_w_format",(ElectricityUtils.GetPaidCount(_counterType) + _countToPayMicroWH.Value) / ElectricityUtils.MicroInOne);
            Debug.Log("[ElectricityDialog] Start : " + ElectricityUtils.GetPaidCount(_counterType) / ElectricityUtils.MicroInOne
                + "; " + (ElectricityUtils.GetPaidCount(_counterType) + _countToPayMicroWH.Value) / ElectricityUtils.MicroInOne
                + "; " + _countToPayMicroWH.Value);
            _consumedText.SetText("ElectricityDialog_w_format", _countToPayMicroWH.Value / ElectricityUtils.MicroInOne);
            _costText.SetText("money_format", ElectricityUtils.GetPriceForKWH(_counterType));
            _payForMonthText.SetText("money_format", CalculatePrice(_countToPayMicroWH.Value));
            _summText.SetText("money_format", CalculatePrice(_countToPayMicroWH.Value));
        }

        public override void Hide()
        {
            if (!_forced)
            {
                base.Hide();
            }
        }

        /// <summary>
        /// The price per kWh times micro-watt-hours, divided by MicroInKilo in double and then
        /// rounded. At Home price 2, a value of 1,500,000,000 gives 3.
        /// </summary>
        private long CalculatePrice(long electricityMicroWH)
        {
            return MathA.Round(ElectricityUtils.GetPriceForKWH(_counterType) * electricityMicroWH / (double)ElectricityUtils.MicroInKilo);
        }

        private void Pay()
        {
            if (_forced)
            {
                // Integer division comes first, so only whole affordable kWh count: with cash 7 at
                // price 2 this is 3 × MicroInKilo, which costs 6.
                var maxByMoney = CurrencyUtils.GetMoneyCount() / (ElectricityUtils.GetPriceForKWH(_counterType)) * ElectricityUtils.MicroInKilo;
                var valueToPay = Math.Min(_countToPayMicroWH.Value, maxByMoney);
                var sum = CalculatePrice(valueToPay);
                Debug.Log("[ElectricityDialog] Pay (forced) : " + sum
                    + "; " + _countToPayMicroWH.Value + "; ");
                CurrencyUtils.AddMoneyCount(-sum);
                ElectricityUtils.AddUsedCount(_counterType, -valueToPay);
                ElectricityUtils.AddPaidCount(_counterType, valueToPay);
                // The pay time is reset only when the whole snapshot is paid. After a partial
                // forced payment the old time stays, so a forced payment can be demanded again
                // later.
                if (_countToPayMicroWH.Value == valueToPay)
                {
                    ElectricityUtils.SetLastPayTime(_counterType, DateTime.UtcNow.Ticks);
                }
                // Sound and the money broadcast happen only when money was actually charged.
                if (sum > 0)
                {
                    StaticContainer.SoundPlayer.PlaySound("18_money_spend");
                    Messenger.Broadcast("MessengerKeys_money_count_changed");
                }
                // This must be cleared before Hide, or the override would refuse to close the
                // dialog.
                _forced = false;
                Hide();
            }
            else
            {
                var sum = CalculatePrice(_countToPayMicroWH.Value);
                // Only cash is checked and charged here, not the bank balance.
                if (CurrencyUtils.GetMoneyCount() >= sum)
                {
                    Debug.Log("[ElectricityDialog] Pay (free) : " + sum
                        + "; " + _countToPayMicroWH.Value + "; ");
                    CurrencyUtils.AddMoneyCount(-sum);
                    ElectricityUtils.AddUsedCount(_counterType, -_countToPayMicroWH.Value);
                    ElectricityUtils.AddPaidCount(_counterType, _countToPayMicroWH.Value);
                    ElectricityUtils.SetLastPayTime(_counterType, DateTime.UtcNow.Ticks);
                    StaticContainer.SoundPlayer.PlaySound("18_money_spend");
                    Messenger.Broadcast("MessengerKeys_money_count_changed");
                    Hide();
                }
                else
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
                }
            }
        }
    }
}
