using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Stats
{
    /// <summary>
    /// Opens the stats of the farms of its type, chosen in the inspector.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class StatsButton : MonoBehaviour
    {

        [SerializeField]
        private StatsDialog.Type _type;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<BitcoinDialogContainer>().ShowStatsDialog(_type, BitcoinStaticContainer.FarmsController));
        }

    }
}
