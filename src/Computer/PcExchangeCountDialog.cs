using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Computer
{
    /// <summary>
    /// Chooses how much of a currency to buy or sell on the computer at the given rate.
    /// </summary>
    public class PcExchangeCountDialog : ChooseCountDialog
    {
        public enum Type
        {
            Buy,
            Sell,
        }

        [SerializeField]
        private LocalizedText _typeText;
        [SerializeField]
        private LocalizedText _nameText;
        [SerializeField]
        private LocalizedText _rateText;

        public void SetupExchangeDialog(Currency currency, Type type, long rate)
        {
            _typeText.SetText(type == Type.Buy ? "PcExchangeCountDialog_buy" : "PcExchangeCountDialog_sell");
            _nameText.SetText(CurrencyItem.Items[currency].NameKey);
            _rateText.SetText("money_format", rate);
        }
    }
}
