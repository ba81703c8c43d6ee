/*
 * Drives an electricity meter button. Its image uses the normal color once the NuclearReactor
 * premium purchase is owned and is transparent otherwise, and it re-checks on each
 * reactor-purchased message. A click shows an information dialog if the reactor is owned.
 * Otherwise it opens the non-forced payment dialog for the configured meter.
 */
using UnityEngine;
using UnityEngine.UI;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.App.PremShop;

namespace Branovia.BitcoinDealer.App.Farming
{
    [RequireComponent(typeof(Button))]
    public class ElectricityCounterView : MonoBehaviour
    {
        private static readonly Color TransparentColor = new Color(0, 0, 0, 0);
        private static readonly Color NormalColor = Color.white;

        /// <summary>
        /// Selects the Home or Storage meter whose bill the click opens.
        /// </summary>
        [SerializeField]
        private ElectricityUtils.CounterType _counterType;

        private void OnEnable()
        {
            Messenger.AddListener("MessengerKeys_nuclear_reactor_purchased", UpdateView);
        }

        private void Start()
        {
            // The click handler is registered in Start rather than OnEnable, so disabling and
            // re-enabling the object does not add it twice.
            GetComponent<Button>().onClick.AddListener(OnClick);
            UpdateView();
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("MessengerKeys_nuclear_reactor_purchased", UpdateView);
        }

        private void UpdateView()
        {
            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NuclearReactor))
            {
                GetComponent<Image>().color = NormalColor;
            }
            else
            {
                GetComponent<Image>().color = TransparentColor;
            }
        }

        private void OnClick()
        {
            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NuclearReactor))
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowOneButtonDialog
                    ("NuclearReactorPurchasedDialog_title", "NuclearReactorPurchasedDialog_message");
            }
            else
            {
                // Passing false opens a cancellable dialog, which only pays when cash covers the
                // whole bill.
                FindObjectOfType<BitcoinDialogContainer>().ShowElectricityDialog(_counterType, false);
            }
        }
    }
}
