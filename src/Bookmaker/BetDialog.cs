/*
 * Runs the dialog where the player places a bet. Awake connects every button and count view once.
 * Setup prepares the single reused Bet for a chosen currency each time the dialog opens. UI events
 * pass through SetBetType and SetBetDuration, which write into _bet and then refresh the
 * coefficient and gain labels from BetUtils. An exact-rate forecast pins the duration to 24 hours,
 * and the duration setter refuses any other value while that type is selected, so the type must
 * change before the duration can. MakeBet stamps the start time, deducts the stake and hands the
 * bet to BetUtils for saving.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
    public class BetDialog : Dialog
    {
        [SerializeField]
        private Image _currencyIcon;

		[SerializeField]
		private LocalizedText _currencyName;

        [SerializeField]
        private LocalizedText _currentRate;

        [SerializeField]
        private LocalizedText _durationCoefficient;

        /// <summary>
        /// Custom numeric format: the x is copied literally and two decimals follow, so 1.5 shows
        /// as "x1.50".
        /// </summary>
        private const string CoefficientFormat = "x0.00";

        [SerializeField]
        private Text _exactForecastCoefficient;

        [SerializeField]
        private KeyboardChooseCountView _chooseExactForecastView;

        [SerializeField]
        private BetSwitcher _chooseExactForecastBack;

        [SerializeField]
        private Button _exactForecastButton;

        [SerializeField]
        private LocalizedText _exactForecastText;

        [SerializeField]
        private Text _riseForecastCoefficient;

        [SerializeField]
        private BetSwitcher _riseForecastBack;

        [SerializeField]
        private Text _fallForecastCoefficient;

        [SerializeField]
        private BetSwitcher _fallForecastBack;

        [SerializeField]
        private KeyboardChooseCountView _chooseBetValueView;

        [SerializeField]
        private LocalizedText _coefficientText;

        [SerializeField]
        private LocalizedText _gainText;

        [SerializeField]
        private Button _betValueButton;

        [SerializeField]
        private Button _makeBetButton;

        /// <summary>
        /// Filled in Awake from the child BetDurationButtons rather than serialized; SetBetDuration
        /// walks it to highlight the matching button.
        /// </summary>
        private List<BetDurationButton> _betDurationButtons;

		[SerializeField]
		private Keyboard _keyboard;

        /// <summary>
        /// One Bet instance serves every opening of the dialog; Setup overwrites its currency,
        /// start rate, stake, type and duration.
        /// </summary>
        private readonly Bet _bet = new Bet();

        /// <summary>
        /// 24 * 3600 seconds times 10,000,000 ticks per second gives 864,000,000,000 ticks, which
        /// is 24 hours. This is the only duration allowed for an exact forecast.
        /// </summary>
        private const long ExactRateDuration = 24 * 3600L * 10000000L;

        private void Awake()
        {
            _betDurationButtons = GetComponentsInChildren<BetDurationButton>().ToList();
            foreach (var durationButton in _betDurationButtons)
            {
                // The lambda captures the foreach variable durationButton. In C# 5 and later that is
                // a fresh variable per iteration, so each button reports its own Duration.
                durationButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SetBetDuration(durationButton.Duration);
                });
            }

            // These labels are set once, because the type coefficients come from constants in
            // BetUtils and do not depend on the duration.
            _exactForecastCoefficient.text = BetUtils.ExactRateCoefficient.ToString(CoefficientFormat);
            _chooseExactForecastView.Setup(1,0,1000000,null);
            _chooseExactForecastView.OnCountChanged += OnExactForecastChanged;
            // Opening the exact forecast routes the shared keyboard to the forecast view and
            // detaches it from the stake view, so typed digits reach only one view.
            _exactForecastButton.onClick.AddListener(() =>
            {
                _chooseExactForecastView.Keyboard = _keyboard;
                _chooseBetValueView.Keyboard = null;
                SetBetType(BetType.ExactForecast);
				_keyboard.Show();
            });

            _riseForecastBack.GetComponent<Button>().onClick.AddListener(() => 
            {
                SetBetType(BetType.Rise);
            });
            _riseForecastCoefficient.text = BetUtils.RiseCoefficient.ToString(CoefficientFormat);

            _fallForecastBack.GetComponent<Button>().onClick.AddListener(() =>
            {
                SetBetType(BetType.Fall);
            });
            _fallForecastCoefficient.text = BetUtils.FallCoefficient.ToString(CoefficientFormat);

            // The stake's upper limit is the money held; Setup refreshes it each time the dialog
            // is set up.
            _chooseBetValueView.Setup(1, 0, CurrencyUtils.GetMoneyCount(), null);
            _chooseBetValueView.SetCount(0);
            _chooseBetValueView.OnCountChanged += OnBetValueChanged;
            // Mirrors the forecast button so that the keyboard now edits the stake; the bet type
            // stays as it was.
            _betValueButton.onClick.AddListener(() =>
            {
                _chooseExactForecastView.Keyboard = null;
                _chooseBetValueView.Keyboard = _keyboard;
				_keyboard.Show();
            });

            // MakeBet closes the dialog only when the bet passes its validity check; otherwise
            // nothing happens.
            _makeBetButton.onClick.AddListener(MakeBet);
        }

        public void Setup(Currency currency)
        {
            var spritesContainer = FindObjectOfType<CurrencySpritesContainer>();
            _currencyIcon.sprite = spritesContainer.GetSmallCurrencySprite(currency);
            _currencyName.SetText(CurrencyItem.Items[currency].NameKey);

			long currentRate = BitcoinStaticContainer.GameOptions.GetCurrentRealRate(currency);
			_currentRate.SetText("money_format",currentRate);
            // The forecast field starts at the current rate, so an untouched exact forecast
            // predicts no change.
            _chooseExactForecastView.SetCount(currentRate);

            _bet.Currency = currency;
            _bet.SetStartRate(currentRate);
            _chooseBetValueView.Setup(1, 0, CurrencyUtils.GetMoneyCount(), null);
            // The stake is copied from the view's count after Setup sets its bounds again, since
            // SetBetValue is otherwise only called on change events.
            _bet.SetBetValue(_chooseBetValueView.Count);
            // 36,000,000,000 ticks is one hour. The type is set first, since _bet.BetType may
            // still be ExactForecast from an earlier use and the lock in SetBetDuration would
            // refuse the reset.
            SetBetType(BetType.Rise);
            SetBetDuration(36000000000L);
			// The keyboard starts closed on each opening, even if it was left shown before.
			_keyboard.HideImmediately();
        }

        /// <summary>
        /// Typing a forecast value switches the bet to ExactForecast, which also pins the duration,
        /// before the value is stored.
        /// </summary>
        private void OnExactForecastChanged(long count, long rate)
        {
            SetBetType(BetType.ExactForecast);
            _bet.SetExactForecast(count);
        }

        /// <summary>
        /// Only the gain label depends on the stake, so only it is refreshed here.
        /// </summary>
        private void OnBetValueChanged(long count, long rate)
        {
            _bet.SetBetValue(count);
            UpdateGainValue();
        }

        /// <summary>
        /// The type is written to _bet before SetBetDuration runs, so the 24-hour duration passes
        /// the lock check. Leaving ExactForecast does not restore the earlier duration; it stays at
        /// 24 hours until a duration button is pressed.
        /// </summary>
        private void SetBetType(BetType betType)
        {
            _bet.BetType = betType;
			_exactForecastCoefficient.gameObject.SetActive(betType == BetType.ExactForecast);
			_chooseExactForecastBack.Active = betType == BetType.ExactForecast;

            if (betType == BetType.ExactForecast)
            {
                SetBetDuration(ExactRateDuration);
            }
            else if(_chooseExactForecastView.Keyboard != null)
            {
				_keyboard.Hide();
            }
            
            _riseForecastCoefficient.gameObject.SetActive(betType == BetType.Rise);
            _riseForecastBack.Active = betType == BetType.Rise;
            _fallForecastCoefficient.gameObject.SetActive(betType == BetType.Fall);
            _fallForecastBack.Active = betType == BetType.Fall;

            // Both labels are refreshed because a change of type changes the coefficient even when
            // the duration stays the same.
            UpdateCoefficient();
            UpdateGainValue();
        }

		/// <summary>
		/// Example: with ExactForecast selected, pressing a one-hour button passes 36,000,000,000,
		/// which differs from ExactRateDuration, so a toast is shown and _bet is left unchanged.
		/// </summary>
		private void SetBetDuration(long duration)
		{
			if (_bet.BetType == BetType.ExactForecast && duration != ExactRateDuration)
			{
				FindObjectOfType<BitcoinDialogContainer>().ShowToast("BetDialog_bet_duration_locked_for_exact_toast");
				return;
			}

			_bet.Duration = duration;
			// The highlight uses exact tick equality, so a duration that matches no button leaves
			// every button inactive.
			foreach (var b in _betDurationButtons)
			{
				b.Active = b.Duration == duration;
			}
			// Shows only the duration factor, e.g. x1.50 for 24 hours; the coefficient label
			// multiplies in the type's base value.
			_durationCoefficient.SetExactText(BetUtils.GetDurationCoefficient(_bet).ToString(CoefficientFormat));
			UpdateCoefficient();
            UpdateGainValue();
		}

        private void UpdateCoefficient()
        {
            _coefficientText.SetExactText(BetUtils.GetCoefficient(_bet).ToString(CoefficientFormat));
        }

        /// <summary>
        /// The gain is the stake times the combined coefficient, truncated toward zero by the cast.
        /// Example: Rise for 24 hours gives 1.3 * 1.5 = 1.95, so a stake of 100 shows 195.
        /// </summary>
        private void UpdateGainValue()
        {
            _gainText.SetText("money_format", (long)(_bet.BetValue * BetUtils.GetCoefficient(_bet)));
        }

        private void MakeBet()
        {
            // The start time is set before validation, so IsValid sees the moment the bet is
            // placed.
            _bet.SetStartTime(System.DateTime.UtcNow.Ticks);
            if (_bet.IsValid())
            {
                // The stake is deducted and the money-changed broadcast is sent before saving, so
                // balance listeners refresh right away.
                CurrencyUtils.AddMoneyCount(-_bet.GetBetValue());
                Messenger.Broadcast("MessengerKeys_money_count_changed");
                BetUtils.AddBet(_bet);

                Hide();
            }
        }
    }
}
