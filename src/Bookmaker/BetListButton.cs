using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
    /// <summary>
    /// Opens the list of placed bets.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class BetListButton : MonoBehaviour
    {

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<BitcoinDialogContainer>().ShowBetListDialog());
        }

    }
}
