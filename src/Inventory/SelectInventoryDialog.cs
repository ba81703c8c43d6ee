/*
 * Lets the player pick several farms. Setup supplies the list, the starting selection and the
 * callback, and must come before Start, which binds the list view. Each row click toggles that
 * farm in a private selection list, and apply sends a copy of that list to the callback and then
 * hides the dialog.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Inventory
{
    /// <summary>
    /// Picks several farms from a list: rows toggle their selection, apply reports it.
    /// </summary>
    public class SelectInventoryDialog : Dialog, ListView.IListAdapter
    {
        public interface ICallback
        {
            void OnFarmsSelected(List<InventoryFarm> farms);
        }

        [SerializeField]
        private ListView _listView;
        [SerializeField]
        private Button _applyButton;

        private List<InventoryFarm> _farms = new List<InventoryFarm>();
        private List<InventoryFarm> _selectedFarms = new List<InventoryFarm>();
        private ICallback _callback;

        private FarmSpritesContainer _spritesContainer;

        private void Awake()
        {
            _applyButton.onClick.AddListener(() =>
            {
                // A copy is sent, so the callback never holds the list the rows keep changing.
                _callback.OnFarmsSelected(new List<InventoryFarm>(_selectedFarms));
                Hide();
            });
        }

        public void Setup(List<InventoryFarm> farms, List<InventoryFarm> selectedFarms, ICallback callback)
        {
            // The farm list is kept by reference and read for the count and for each row.
            _farms = farms;
            // The selection is copied, so toggles do not change the caller's list before apply.
            _selectedFarms = new List<InventoryFarm>(selectedFarms);
            _callback = callback;
        }

        protected override void Start()
        {
            base.Start();
            _spritesContainer = FindObjectOfType<FarmSpritesContainer>();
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
            farmView.Setup(_spritesContainer, farm, () =>
            {
                // Remove returns false when the farm was not selected, and then it is added. For
                // example, with A selected, a click on B gives A and B, and a click on A then
                // leaves B.
                if (!_selectedFarms.Remove(farm))
                {
                    _selectedFarms.Add(farm);
                }
                // The highlight is read back from the list after the toggle.
                farmView.SetSelected(_selectedFarms.Contains(farm));
            });
            // The starting highlight comes from the selection given in Setup.
            farmView.SetSelected(_selectedFarms.Contains(farm));
        }
    }
}
