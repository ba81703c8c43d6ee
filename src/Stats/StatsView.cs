/*
 * Shows one farm's stats panel: its number and icon, the currencies it can mine, the chosen
 * currency's per-day yield in coins and dollars, total earnings, running time and remaining
 * working money, plus on, off and repair buttons. SetupSprites must run before SetupData, because
 * SetupData reads both sprite containers. SetupData stores the farm and callback, fills the static
 * fields and picks the working or broken layout. A once-per-second repeating call refreshes the
 * time and progress bar, and re-runs SetupData when the farm runs out of working money. Button
 * clicks and currency picks are forwarded to the ICallback passed to SetupData.
 */
using System;
using System.Linq;
using Branovia.BitcoinDealer.App.Common;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Stats
{
	public class StatsView : MonoBehaviour, ListView.IListAdapter
	{
		/// <summary>
		/// Progress fraction at or below which a working farm's bar uses the low sprites; 0.15
		/// means 15% of working money left.
		/// </summary>
		private const float LowProgressThreshold = 0.15f;

		[SerializeField] private Text _numberText;
		[SerializeField] private Image _farmIcon;
		[SerializeField] private ListView _currenciesList;

		[SerializeField] private Image _currentCurrencyDayIcon;
		[SerializeField] private LocalizedText _currentCurrencyInDayText;
		[SerializeField] private Text _dollarInDayText;
		[SerializeField] private Text _extractionSummary;

		[SerializeField] private LocalizedText _timeInWork;
		[SerializeField] private ResizeProgressBar _timeLeftProgress;
		[SerializeField] private LocalizedText _stateText;

		[SerializeField] private Button _onButton;
		[SerializeField] private Button _offButton;
		[SerializeField] private LocalizedText _repairText;
		[SerializeField] private Button _repiarButton;

		[SerializeField] private Sprite _normalBack;
		[SerializeField] private Sprite _normalProgress;
		[SerializeField] private Sprite _lowBack;
		[SerializeField] private Sprite _lowProgress;
		[SerializeField] private Sprite _disabledBack;
		[SerializeField] private Sprite _disabledProgress;

		private FarmSpritesContainer _farmSpritesContainer;
		private CurrencySpritesContainer _currencySpritesContainer;

		private ICallback _callback;

		private InventoryFarm _farm;
		private FarmTypeItem _farmTypeItem;
		private int _number;
		/// <summary>
		/// Set to true by SetupData in the repair layout, so that UpdateTimeInWork re-runs
		/// SetupData only once when working money first reaches zero.
		/// </summary>
		private bool _broken;

		private void Start()
		{
			_onButton.onClick.AddListener(SetFarmOn);
			_offButton.onClick.AddListener(SetFarmOff);
			_repiarButton.onClick.AddListener(OnRepairClicked);
		}

		private void OnEnable()
		{
			// Repeats every second after a random delay of up to one second, so several enabled
			// views start at different offsets. The method is found by its string name, so
			// renaming UpdateTimeInWork stops the refresh without any error.
			InvokeRepeating("UpdateTimeInWork", UnityEngine.Random.Range(0f, 1f), 1f);
		}

		private void OnDisable()
		{
			// The name string must match the one used in OnEnable, or the repeat keeps firing
			// while the view is hidden.
			CancelInvoke("UpdateTimeInWork");
		}

		public void SetupSprites(
			FarmSpritesContainer farmSpritesContainer, CurrencySpritesContainer currencySpritesContainer)
		{
			_farmSpritesContainer = farmSpritesContainer;
			_currencySpritesContainer = currencySpritesContainer;
		}

		public void SetupData(int number, InventoryFarm farm, ICallback callback)
		{
			_number = number;
			_farm = farm;
			_farmTypeItem = FarmTypeItem.Items[farm.FarmType];
			_callback = callback;

			_numberText.text = number.ToString();
			_farmIcon.sprite = _farmSpritesContainer.GetFarmSprite(farm.FarmType, FarmViewSide.Bot);
			// Registering this view as the adapter lets GetItemsCount and SetupView below build
			// the currency rows.
			_currenciesList.SetAdapter(this);
			_currentCurrencyDayIcon.sprite = _currencySpritesContainer.GetBigCurrencySprite(farm.Currency);
			long duration = _farmTypeItem.GetDuration(farm.Currency);
			// The per-day amount is the fixed constant divided by the farm's duration for this
			// currency, so doubling the duration halves it; a zero duration would divide by zero.
			long aPartInDay = 36000000000L / duration;
			var currencyItem = CurrencyItem.Items[farm.Currency];
			// Drops the lowest FractionValue-2 digits before formatting. For example, a
			// FractionValue of 8 divides by 10^6, and integer division discards the remainder.
			_currentCurrencyInDayText.SetText("stats_currency_format", aPartInDay/(long)Math.Pow(10, currencyItem.FractionValue-2));
			_dollarInDayText.text = CurrencyUtils
				.GetMoneyForCurrency(
					farm.Currency,
					BitcoinStaticContainer.GameOptions.GetCurrentRealRate(farm.Currency),
					aPartInDay)
				.ToString();
			_extractionSummary.text = farm.MoneyEarned.ToString();

			// If any working money is left, the working layout is shown with the on/off toggle and
			// percentage. If none is left, only the repair button is shown.
			if (_farm.GetWorkingMoneyLeft() > 0)
			{
				_broken = false;
				_timeLeftProgress.gameObject.SetActive(true);
				if (_farm.IsWorking())
				{
					_onButton.gameObject.SetActive(false);
					_offButton.gameObject.SetActive(true);
				}
				else
				{
					_onButton.gameObject.SetActive(true);
					_offButton.gameObject.SetActive(false);
				}

				_stateText.gameObject.SetActive(true);
				_repiarButton.gameObject.SetActive(false);
			}
			else
			{
				_broken = true;
				_timeLeftProgress.gameObject.SetActive(false);
				_onButton.gameObject.SetActive(false);
				_offButton.gameObject.SetActive(false);
				_stateText.gameObject.SetActive(false);
				_repiarButton.gameObject.SetActive(true);
				_repairText.SetText("stats_dialog_repair");
			}

			// Refreshes the time and bar immediately instead of waiting for the next repeating
			// tick.
			UpdateTimeInWork();
		}

		/// <summary>
		/// Called every second by InvokeRepeating and once from SetupData. The null check skips
		/// ticks that arrive before SetupData has assigned a farm.
		/// </summary>
		private void UpdateTimeInWork()
		{
			if (_farm != null)
			{
				long inWork = _farm.GetTimeInWork(BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());

				_timeInWork.SetText("stats_dialog_time_in_work", TextUtils.FormatInterval(inWork));

				Debug.Log($"[SV] UpdateTimeInWork : {inWork}; {TextUtils.FormatInterval(inWork)}");

				long workingMoney = FarmTypeItem.Items[_farm.FarmType].WorkingMoney.Value;
				long workingMoneyLeft = _farm.GetWorkingMoneyLeft();
				
				// Fraction of working money left. For example, 300 of 1000 gives 0.3 and the
				// normal sprites, while 100 of 1000 gives 0.1 and the low sprites.
				float progress = (float)_farm.GetWorkingMoneyLeft() / workingMoney;
				_timeLeftProgress.SetProgress(progress);
				if (_farm.IsWorking())
				{
					_timeLeftProgress.BackImage.sprite = progress > LowProgressThreshold ? _normalBack : _lowBack;
					_timeLeftProgress.ProgressImage.sprite = progress > LowProgressThreshold ? _normalProgress : _lowProgress;
					// The 00 format pads to at least two digits, so 0.05 shows as 05% and 0.42 as
					// 42%.
					_stateText.SetExactText($"{progress*100f:00}%");
				}
				else
				{
					_timeLeftProgress.BackImage.sprite = _disabledBack;
					_timeLeftProgress.ProgressImage.sprite = _disabledProgress;
					_stateText.SetText("stats_dialog_not_active");
				}

				// When working money runs out while the working layout is shown, SetupData
				// rebuilds the view into the repair layout. _broken then stays true, so this does
				// not repeat on every tick.
				if (!_broken && workingMoneyLeft == 0)
				{
					SetupData(_number, _farm, _callback);
				}
			}
		}

		/// <summary>
		/// Every two rows hold three currencies, one row with two and one with one, so the row
		/// count is the currency count divided by 1.5 and rounded; 5 currencies give 3 rows.
		/// </summary>
		public int GetItemsCount()
		{
			return Mathf.RoundToInt(_farmTypeItem.CurrencyData.Count / 1.5f);
		}

		public void SetupView(int i, GameObject itemObject)
		{
			var currencyView = itemObject.GetComponent<StatsCurrencyLineView>();

			// Even rows start at i*1.5 and odd rows at its ceiling. With 5 currencies, row 0 shows
			// indices 0 and 1, row 1 shows index 2, and row 2 shows 3 and 4.
			var currency = (i % 2 == 0) 
				? _farmTypeItem.CurrencyData[(int)(i * 1.5f)].Currency
				: _farmTypeItem.CurrencyData[Mathf.CeilToInt(i * 1.5f)].Currency;
			// Only even rows get a second currency, and only if the next index exists; otherwise
			// Currency.None is passed. For example, with 4 currencies row 2 shows index 3 alone.
			var secondaryCurrency = (i % 2 == 0) && ((int)(i * 1.5f) + 1 < _farmTypeItem.CurrencyData.Count) 
				? _farmTypeItem.CurrencyData[(int)(i * 1.5f) + 1].Currency 
				: Currency.None;
			Currency currentCurrency = _farm.Currency;

			currencyView.Setup(_currencySpritesContainer, currency, secondaryCurrency, currentCurrency, OnCurrencyClicked);
		}

		/// <summary>
		/// The clicked row view is dropped, and the callback receives this stats view and its farm
		/// instead.
		/// </summary>
		private void OnCurrencyClicked(StatsCurrencyView view, Currency currency)
		{
			_callback.OnCurrencyClicked(this, _farm, currency);
		}

		private void SetFarmOn()
		{
			_callback.OnOnClicked(this, _farm);
		}

		private void SetFarmOff()
		{
			_callback.OnOffClicked(this, _farm);
		}

		private void OnRepairClicked()
		{
			_callback.OnRepairClicked(this, _farm);
		}

		/// <summary>
		/// Implemented by the owner of the view to act on user input; each method receives the view
		/// and the farm it was set up with.
		/// </summary>
		public interface ICallback
		{
			void OnOnClicked(StatsView statsView, InventoryFarm farm);
			void OnOffClicked(StatsView statsView, InventoryFarm farm);
			void OnCurrencyClicked(StatsView statsView, InventoryFarm farm, Currency currency);
			void OnRepairClicked(StatsView statsView, InventoryFarm farm);
		}
	}
}
