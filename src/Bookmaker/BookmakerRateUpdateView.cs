using System;
using System.Globalization;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
	/// <summary>
	/// A row of the rate history: the new rate and the UTC time it was seen.
	/// </summary>
	public class BookmakerRateUpdateView : MonoBehaviour
	{
		[SerializeField] private LocalizedText _rateText;
		[SerializeField] private LocalizedText _timeText;

		/// <summary>
		/// Null blanks the row.
		/// </summary>
		public void Setup(RateChange rateChange)
		{
			if (rateChange == null)
			{
				_rateText.SetExactText("");
				_timeText.SetExactText("");
				return;
			}

			_rateText.SetText("money_format", rateChange.Rate);
			_timeText.SetExactText(new DateTime(rateChange.Time, DateTimeKind.Utc).ToString("HH:mm", CultureInfo.InvariantCulture));
		}
	}
}
