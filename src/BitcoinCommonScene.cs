using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branovia.BitcoinDealer.App
{
    /// <summary>
    /// Present in every play scene: knows the scene's location, moves between locations and asks
    /// for an overdue electricity bill when a scene opens.
    /// </summary>
    public class BitcoinCommonScene : MonoBehaviour
    {
        /// <summary>
        /// Indexed by the Location value; Location's second names share these values.
        /// </summary>
        private static readonly string[] SceneNames = { "Home", "Comp", "Storage", "StorageComp" };

        [SerializeField]
        private Location _location;

        public Location Location => _location;

        private void Start()
        {
            var counterType = _location == Location.Home || _location == Location.Comp
                ? ElectricityUtils.CounterType.Home
                : ElectricityUtils.CounterType.Storage;
            if (ElectricityUtils.NeedForcePayElectricity(counterType))
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowElectricityDialog(counterType, true);
            }
        }

        public void ChangeLocation(Location location)
        {
            SceneManager.LoadScene(SceneNames[(int) location]);
        }
    }
}
