using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.PremShop
{
    /// <summary>
    /// Tells the player which premium purchase was completed.
    /// </summary>
    public class PremPurchaseCompletedDialog : Dialog
    {
        [SerializeField]
        private LocalizedText _nameText;

        public void Setup(PremPurchaseItem item)
        {
            _nameText.SetText(item.NameKey);
        }
    }
}
