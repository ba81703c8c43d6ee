/*
 * Shows one owned farm as a row, with its top-side sprite and localized name, and passes button
 * clicks to the action given in Setup. The dialog that owns the row turns the selection highlight
 * on or off.
 */
using System;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Inventory
{
    /// <summary>
    /// A row of the inventory dialogs: one owned farm.
    /// </summary>
    public class InventoryFarmView : MonoBehaviour
    {
        [SerializeField]
        private Image _farmImage;
        [SerializeField]
        private LocalizedText _nameText;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Image _selectedImage;

        private Action _onClick;

        private void Awake()
        {
            // The single listener reads _onClick when clicked, so Setup can replace the action
            // without stacking listeners, and a click before Setup does nothing.
            _button.onClick.AddListener(() => _onClick?.Invoke());
        }

        public void Setup(FarmSpritesContainer spritesContainer, InventoryFarm farm, Action onClick)
        {
            _onClick = onClick;
            _farmImage.sprite = spritesContainer.GetFarmSprite(farm.FarmType, FarmViewSide.Top);
            // The name key is looked up in FarmTypeItem.Items by the farm's type.
            _nameText.SetText(FarmTypeItem.Items[farm.FarmType].NameKey);
        }

        public void SetSelected(bool selected)
        {
            _selectedImage.gameObject.SetActive(selected);
        }
    }
}
