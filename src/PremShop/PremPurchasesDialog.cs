/*
 * Shows each premium item that has a purchase as a ListView row, and the list pulls its row count
 * and row setup through the adapter methods once Start hands it this dialog. A tapped buy button
 * passes this dialog and that row's item to the handler from Setup. The handler is read only when
 * the button is tapped, so Setup may come before or after Start.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.PremShop
{
    /// <summary>
    /// Offers the premium items that no shop place sells: a row per item, its name text holding its
    /// buy button.
    /// </summary>
    public class PremPurchasesDialog : Dialog, ListView.IListAdapter
    {
        public delegate void BuyClickedHandler(Dialog dialog, PremPurchaseItem item);

        [SerializeField]
        private ListView _listView;

        private readonly List<PremPurchaseItem> _items = PremPurchaseItem.Items.Where(item => item.Purchase != null).ToList();
        private BuyClickedHandler _onBuyClicked;

        public void Setup(BuyClickedHandler onBuyClicked)
        {
            _onBuyClicked = onBuyClicked;
        }

        protected override void Start()
        {
            base.Start();
            _listView.SetAdapter(this);
        }

        public int GetItemsCount()
        {
            return _items.Count;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            var item = _items[i];
            itemObject.GetComponent<LocalizedText>().SetText(item.NameKey);
            var buyButton = itemObject.GetComponentInChildren<Button>();
            // A row that is set up again keeps its button, so the old listeners must go, or one
            // tap would report two items.
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(() => _onBuyClicked?.Invoke(this, item));
        }
    }
}
