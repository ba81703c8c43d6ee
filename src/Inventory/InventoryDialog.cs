/*
 * Lets the player put one owned farm that sits in no saved slot into the chosen slot, or clear
 * that slot, and reports the choice through the caller's ICallback. The caller calls Setup before
 * SetSlot, because SetSlot reads the callback. Start builds the farm list and hands the dialog to
 * the list view as its adapter, which reads GetItemsCount and SetupView for the rows. A row click
 * or the empty button writes to the slot through the callback and then hides the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Inventory
{
    /// <summary>
    /// Chooses the farm for one slot from the owned farms that stand in no slot, or empties the
    /// slot.
    /// </summary>
    public class InventoryDialog : Dialog, ListView.IListAdapter
    {
        public interface ICallback
        {
            InventoryFarm GetFarm(int slot);

            void SetFarmToSlot(int slot, InventoryFarm farm);
        }

        public delegate void PremBuyClickedHandler(Dialog dialog);

        [SerializeField]
        private ListView _listView;
        [SerializeField]
        private Button _emptyButton;
        [SerializeField]
        private Button _premBuyButton;

        private ICallback _callback;
        private PremBuyClickedHandler _onPremBuyClicked;
        private int _slot;

        private List<InventoryFarm> _farms = new List<InventoryFarm>();
        private FarmSpritesContainer _spritesContainer;

        private void Awake()
        {
            // The empty button hands null as the farm for the current slot.
            _emptyButton.onClick.AddListener(() =>
            {
                _callback.SetFarmToSlot(_slot, null);
                Hide();
            });
            // The dialog passes itself, so the handler can hide it or show something over it.
            _premBuyButton.onClick.AddListener(() => _onPremBuyClicked?.Invoke(this));
        }

        public void Setup(ICallback callback, PremBuyClickedHandler onPremBuyClicked)
        {
            _callback = callback;
            _onPremBuyClicked = onPremBuyClicked;
            // The premium button shows only when a handler was given, so a click never reaches a
            // null handler.
            _premBuyButton.gameObject.SetActive(onPremBuyClicked != null);
        }

        public void SetSlot(int slot)
        {
            _slot = slot;
            // Only a slot that holds a farm can be emptied.
            _emptyButton.gameObject.SetActive(_callback.GetFarm(slot) != null);
        }

        protected override void Start()
        {
            base.Start();

            _spritesContainer = FindObjectOfType<FarmSpritesContainer>();

            // These are the ids of farms in any slot, the current one included. The set drops
            // duplicate ids and gives a quick lookup for each farm.
            var placedFarmIds = new HashSet<int>(
                BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates().Select(state => state.FarmId));
            // For example, with owned ids 1, 2 and 3 and slots holding 2, the list becomes 1 and
            // 3.
            _farms = InventoryUtils.GetAllFarms().Where(farm => !placedFarmIds.Contains(farm.Id)).ToList();

            // This comes last, after _farms and the sprites container are ready for the rows.
            _listView.SetAdapter(this);
        }

        public int GetItemsCount()
        {
            return _farms.Count;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            var farm = _farms[i];
            var farmView = itemObject.GetComponent<InventoryFarmView>();
            // The click closure captures this row's farm and reads _slot when clicked, so the
            // latest SetSlot value is used.
            farmView.Setup(_spritesContainer, farm, () =>
            {
                _callback.SetFarmToSlot(_slot, farm);
                Hide();
            });
            // A click picks the farm at once, so no row shows a selection here.
            farmView.SetSelected(false);
        }
    }
}
