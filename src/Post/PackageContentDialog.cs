/*
 * Fills a dialog with a package's contents: the localized name of its farm type and how many farms
 * it holds.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Post
{
    public class PackageContentDialog : Dialog
    {
        [SerializeField]
        private LocalizedText _nameText;
        [SerializeField]
        private Text _countText;

        public void Setup(PackageContent content)
        {
            _nameText.SetText(FarmTypeItem.Items[content.FarmType].NameKey);
            // ToString without a culture follows the current culture, unlike the invariant number
            // texts in the library views.
            _countText.text = content.Count.ToString();
        }
    }
}
