/*
 * Lists the player's stored bets. Start loads them through BetUtils.GetBets, which drops invalid
 * ones, and hands the dialog itself to the ListView as adapter. Each row gets the shared sprite
 * container and two callbacks. Settling a lost bet only deletes it, while settling a won bet also
 * credits the payout.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
	public class BetListDialog : Dialog, ListView.IListAdapter
	{
		[SerializeField]
		private ListView _listView;

		/// <summary>
		/// Local list the ListView reads through GetItemsCount and SetupView; it must shrink in
		/// step with each OnItemRemoved call.
		/// </summary>
		private List<Bet> _bets;

		private CurrencySpritesContainer _spritesContainer;

        private void Awake()
		{
			_spritesContainer = FindObjectOfType<CurrencySpritesContainer>();
		}

		protected override void Start()
		{
			base.Start();
            _bets = BetUtils.GetBets();
            _listView.SetAdapter(this);
		}

		public int GetItemsCount()
		{
			return _bets.Count;
		}

		public void SetupView(int i, GameObject itemObject)
		{
			itemObject.GetComponent<BetListView>().Setup(_spritesContainer, _bets[i], OnLooseClicked, OnWinClicked);
		}

        private void OnLooseClicked(BetListView view, Bet bet)
        {
            BetUtils.RemoveBet(bet);
            // The index is found before removal so the ListView is told which position went away.
            var index = _bets.IndexOf(bet);
            _bets.RemoveAt(index);
            _listView.OnItemRemoved(index);
        }

        private void OnWinClicked(BetListView view, Bet bet)
		{
			BetUtils.RemoveBet(bet);
            // The payout is the stake times the combined coefficient, truncated. Example: an exact
            // forecast held 24 hours pays 10 * 1.5 = 15 times, so a stake of 200 pays 3000.
            CurrencyUtils.AddMoneyCount((long)(bet.GetBetValue() * BetUtils.GetCoefficient(bet)));
            Messenger.Broadcast("MessengerKeys_money_count_changed");
			var index = _bets.IndexOf(bet);
			_bets.RemoveAt(index);
			_listView.OnItemRemoved(index);
		}
	}
}
