/*
 * Shows a farm's top sprite and name. When Yes is pressed, it passes this dialog and that farm to
 * the caller's handler. Setup supplies the farm and the handler. The listener added in Awake reads
 * both at click time, so a click before Setup invokes nothing.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    /// <summary>
    /// Asks before putting a farm on the flea market.
    /// </summary>
    public class PcFleaMarketConfirmDialog : Dialog
    {
        public delegate void YesClickHandler(Dialog dialog, InventoryFarm farm);

        [SerializeField]
        private Image _farmImage;
        [SerializeField]
        private LocalizedText _nameText;
        [SerializeField]
        private Button _yesButton;

        private InventoryFarm _farm;
        private YesClickHandler _onYesClicked;

        private void Awake()
        {
            // The fields are read when clicked, so calling Setup again replaces the farm and
            // handler without adding another listener.
            _yesButton.onClick.AddListener(() => _onYesClicked?.Invoke(this, _farm));
        }

        public void Setup(FarmSpritesContainer spritesContainer, InventoryFarm farm, YesClickHandler onYesClicked)
        {
            _farm = farm;
            _onYesClicked = onYesClicked;
            _farmImage.sprite = spritesContainer.GetFarmSprite(farm.FarmType, FarmViewSide.Top);
            _nameText.SetText(FarmTypeItem.Items[farm.FarmType].NameKey);
        }
    }
}
