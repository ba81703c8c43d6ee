/*
 * Shows one row of the bet list. Setup binds a Bet and its two settle callbacks. UpdateView then
 * fills the labels and either starts the countdown to the bet's end or stops it once a result is
 * stored. When the countdown ends and the end time has passed, LoadResult requests price history
 * for the end time, decides win or loss from the candle's opening price, saves the bet and
 * switches the row to the loose or win button. While enabled, the row also follows the
 * currency-rate broadcast to show the live rate until the bet has a result.
 */
using System;
using System.Collections;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Math = System.Math;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
	public class BetListView : MonoBehaviour
	{
        private const string CoefficientFormat = "x0.00";

        [SerializeField]
		private LocalizedText _currentRateText;

		[SerializeField]
		private Image _currencyIcon;

		[SerializeField]
		private LocalizedText _currencyName;

		[SerializeField]
		private LocalizedText _betTypeText;

		[SerializeField]
		private LocalizedText _durationText;

		[SerializeField]
		private LocalizedText _betInfoText;

		[SerializeField]
		private LocalizedText _betValueText;

		[SerializeField]
		private LocalizedText _coefficientText;

		[SerializeField]
		private LocalizedText _gainText;

		[SerializeField]
		private Button _looseButton;

        [SerializeField]
        private Button _winButton;

        [SerializeField]
        private GameObject _waitingView;

        [SerializeField]
        private CountdownTimer _countdown;

        /// <summary>
        /// Both handlers receive the row and its bet; BetListDialog uses the bet to delete it and
        /// to find the row's index.
        /// </summary>
        public delegate void LooseClickHandler(BetListView view, Bet bet);
		public delegate void WinClickHandler(BetListView view, Bet bet);
		private LooseClickHandler _onLooseClicked;
        private WinClickHandler _onWinClicked;

		private CurrencySpritesContainer _spritesContainer;

		private Bet _bet;

        private void Awake()
        {
            // Subscribed once in Awake rather than on enable, so the handler stays attached while
            // the row is disabled.
            _countdown.OnCountdownEnd += OnCountdownEnd;
        }

        private void Start()
		{
			// The lambdas read _bet and the handlers at click time, so a later Setup on a reused
			// row rebinds the buttons without adding listeners.
			_looseButton.onClick.AddListener(() =>
			{
				_onLooseClicked(this, _bet);
			});
            _winButton.onClick.AddListener(() =>
            {
                _onWinClicked(this, _bet);
            });
		}

		private void OnEnable()
		{
            Messenger.AddListener("MessengerKeys_currency_rates_changed", UpdateRate);
		}

		/// <summary>
		/// Stopping coroutines here ends any LoadResult still requesting for this row.
		/// </summary>
		private void OnDisable()
		{           
            Messenger.RemoveListener("MessengerKeys_currency_rates_changed",UpdateRate);
            StopAllCoroutines();
        }

		public void Setup(CurrencySpritesContainer spritesContainer, Bet bet, LooseClickHandler onLooseClicked, WinClickHandler onWinClicked)
		{
			_spritesContainer = spritesContainer;
			_bet = bet;

			_onLooseClicked = onLooseClicked;
			_onWinClicked = onWinClicked;

			UpdateView();
			UpdateRate();
		}

		private void UpdateView()
		{
			_currencyIcon.sprite = _spritesContainer.GetSmallCurrencySprite(_bet.Currency);
			_currencyName.SetText(CurrencyItem.Items[_bet.Currency].NameKey);

			switch (_bet.BetType)
			{
				case BetType.Rise:
                    _betTypeText.SetText("BetListDialog_rise");
					break;
				case BetType.Fall:
                    _betTypeText.SetText("BetListDialog_fall");
					break;
				case BetType.ExactForecast:
                    _betTypeText.SetText("BetListDialog_exact_rate");
					break;
			}

			// Durations under an hour show in minutes, others in whole hours: 18,000,000,000 ticks
			// shows 30 minutes and 216,000,000,000 shows 6 hours.
			if (_bet.Duration < 36000000000L)
			{
				_durationText.SetText("ViewUtils_interval_mm", _bet.Duration / 600000000);
			}
			else
			{
				_durationText.SetText("ViewUtils_interval_hh", _bet.Duration / 36000000000);
			}

			// Exact forecasts show the predicted rate; Rise and Fall show the rate the bet started
			// from.
			if (_bet.BetType == BetType.ExactForecast)
			{
                _betInfoText.SetText("BetListDialog_exact_rate_format", _bet.GetExactForecast());
			}
			else
			{
                _betInfoText.SetText("BetListDialog_start_rate_format", _bet.GetStartRate());
            }

			_betValueText.SetText("money_format", _bet.BetValue);

			_coefficientText.SetExactText(BetUtils.GetCoefficient(_bet).ToString(CoefficientFormat));
			_gainText.SetText("money_format", (long)(_bet.BetValue * BetUtils.GetCoefficient(_bet)));

            UpdateBetResultView();

            // Ends any LoadResult started for a bet this row showed before, since a row can be set
            // up again with another bet.
            StopAllCoroutines();
            if (_bet.GetResult() == BetResult.None)
            {
                _countdown.StartCountdown(_bet.GetStartTime(), _bet.Duration);
            }
            else
            {
                _countdown.StopCountdown();
            }
		}

		private void UpdateRate()
		{
			if (_bet != null)
			{
				if (_bet.GetResult() != BetResult.None)
				{
					// A settled bet shows the rate that decided it; a result without a stored rate
					// leaves the label empty.
					if (_bet.ResultRate > 0)
					{
						_currentRateText.SetText("BetListDialog_result_rate", _bet.ResultRate);
					}
					else
					{
						_currentRateText.SetExactText(String.Empty);
					}
				}
				else
				{
					long rate = BitcoinStaticContainer.GameOptions.GetCurrentRealRate(_bet.Currency);
					_currentRateText.SetText("BetListDialog_current_rate", rate);
				}
			}
		}

        /// <summary>
        /// Three checks guard the request: the bet has no result yet, it is valid, and its end time
        /// (start plus duration, in ticks) is not in the future.
        /// </summary>
        private void OnCountdownEnd()
        {
            StopAllCoroutines();
            if(_bet.GetResult() == BetResult.None)
            {
                if (_bet.IsValid())
                {
                    if (_bet.StartTime + _bet.Duration <= DateTime.UtcNow.Ticks)
                    {
                        StartCoroutine(LoadResult());
                    }
                }
            }
        }

        private void UpdateBetResultView()
		{
			switch (_bet.Result)
			{
				case BetResult.None:
                    _looseButton.gameObject.SetActive(false);
                    _winButton.gameObject.SetActive(false);
					_waitingView.SetActive(true);
					break;
				case BetResult.Loose:
                    _looseButton.gameObject.SetActive(true);
                    _winButton.gameObject.SetActive(false);
                    _waitingView.SetActive(false);
                    _countdown.StopCountdown();
					break;
                case BetResult.Win:
                    _looseButton.gameObject.SetActive(false);
                    _winButton.gameObject.SetActive(true);
                    _waitingView.SetActive(false);
                    _countdown.StopCountdown();
                    break;
			}
		}

        /// <summary>
        /// Starts with minute candles. If a reply does not report success or has no candle close
        /// enough to the end time, every later attempt uses hour candles instead. Network or HTTP
        /// errors and a matched rate of zero or less send the request again; only a positive rate
        /// ends the loop.
        /// </summary>
        private IEnumerator LoadResult()
		{
            var minutes = true;
			while (true)
			{
                var requestUrl = minutes
                    ? BetUtils.GetMinutesRequestUrl(_bet.Currency, _bet.GetStartTime() + _bet.Duration)
                    : BetUtils.GetHoursRequestUrl(_bet.Currency, _bet.GetStartTime() + _bet.Duration);

                Debug.Log("[BetListView] LoadResults : " + requestUrl);

                using UnityWebRequest www = UnityWebRequest.Get(requestUrl);
				yield return www.SendWebRequest();

				if (!www.isNetworkError && !www.isHttpError)
				{
                    Debug.Log(www.downloadHandler.text);
					long rate;
					// The returned candle must lie within 20 minutes of the settlement time for
					// minute data, or 20 hours for hour data; one minute is 600,000,000 ticks.
					if (BetUtils.GetRateFromJsonData(www.downloadHandler.text, _bet.GetStartTime() + _bet.Duration, (minutes ? 20L : 20L*60L) * 600000000, out rate))
					{
						if (rate > 0)
						{
							_bet.ResultRate = rate;
							switch (_bet.BetType)
							{
								case BetType.Rise:
									// Rise wins only on a strictly higher result rate, so an
									// unchanged rate is a loss; Fall mirrors this.
									_bet.SetResult(_bet.GetStartRate() < rate ? BetResult.Win : BetResult.Loose);
									break;
								case BetType.Fall:
									_bet.SetResult(_bet.GetStartRate() > rate ? BetResult.Win : BetResult.Loose);
                                    break;
								case BetType.ExactForecast:
									// An exact forecast wins within 1 unit either way: a forecast
									// of 5000 wins at 4999, 5000 or 5001 and loses at 5002.
									_bet.SetResult(Math.Abs(_bet.GetExactForecast() - rate) <= 1 ? BetResult.Win : BetResult.Loose);
									break;
							}
							// Stored so the result persists when the list is reopened; then the
							// buttons and the rate label switch to the settled state.
							BetUtils.SaveBet(_bet);
							UpdateBetResultView();
							UpdateRate();
							break;
						}
					}
                    else
                    {
                        minutes = false;
                    }
                    Debug.Log(rate);
				}
			}
		}
	}
}
