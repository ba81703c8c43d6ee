using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Exchange
{
    /// <summary>
    /// Chooses how much of a currency to trade at the exchange; the offered rates are coloured by
    /// how good they are against the real rate.
    /// </summary>
    public class ExchangeCountDialog : ChooseCountDialog
    {
        [SerializeField]
        private LocalizedText _nameText;
        [SerializeField]
        private Text _buyRateText;
        [SerializeField]
        private Text _sellRateText;

        public void SetupExchangeDialog(Currency currency, long buyRate, long sellRate)
        {
            long realRate = BitcoinStaticContainer.GameOptions.GetCurrentRealRate(currency);

            _nameText.SetText(CurrencyItem.Items[currency].NameKey);

            _buyRateText.text = buyRate.ToString();
            _buyRateText.color = ExchangeUtils.GetBuyTextColor(realRate, buyRate);

            _sellRateText.text = sellRate.ToString();
            _sellRateText.color = ExchangeUtils.GetSellTextColor(realRate, sellRate);
        }
    }
}
