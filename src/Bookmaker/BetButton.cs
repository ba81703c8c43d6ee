/*
 * Opens the bet dialog for the currency set in the Inspector whenever the button on the same
 * GameObject is clicked.
 */
using Branovia.BitcoinDealer.App.Currencies;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
    [RequireComponent(typeof(Button))]
    public class BetButton : MonoBehaviour
    {

        [SerializeField]
        private Currency _currency;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<BitcoinDialogContainer>().ShowBetDialog(_currency));
        }

    }
}
