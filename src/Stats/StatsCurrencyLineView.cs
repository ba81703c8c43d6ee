/*
 * Fills one row of two currency icons, hiding each view whose currency is None and highlighting
 * the selected one.
 */
using Branovia.BitcoinDealer.App.Currencies;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Stats
{
	public class StatsCurrencyLineView : MonoBehaviour
	{
		[SerializeField] private StatsCurrencyView _view1;
		[SerializeField] private StatsCurrencyView _view2;
	
		public void Setup(
			CurrencySpritesContainer currencySpritesContainer,
			Currency currency1,
			Currency currency2,
			Currency selectedCurrency,
			StatsCurrencyView.CurrencyClickHandler onClick)
		{
			// Each half is handled on its own, so a row with only currency1 shows one icon, as at
			// the end of an odd-length list.
			if (currency1 != Currency.None)
			{
				_view1.Setup(currencySpritesContainer, currency1, onClick);
				_view1.SetHighlighted(currency1 == selectedCurrency);
				_view1.gameObject.SetActive(true);
			}
			else
			{
				_view1.gameObject.SetActive(false);
			}
		
			if (currency2 != Currency.None)
			{
				_view2.Setup(currencySpritesContainer, currency2, onClick);
				_view2.SetHighlighted(currency2 == selectedCurrency);
				_view2.gameObject.SetActive(true);
			}
			else
			{
				_view2.gameObject.SetActive(false);
			}
		}
	}
}
