using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Farming
{
    /// <summary>
    /// One farm slot on a scene: shows the placed farm, its mining progress and the coins it pays
    /// out, and opens the inventory dialog for its slot when tapped.
    /// </summary>
    public class FarmView : MonoBehaviour
    {
        private const float FlyingCoinTime = 1f;

        [SerializeField]
        private int _baseSlot;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Image _farmImage;
        [SerializeField]
        private ResizeProgressBar _progressBar;
        [SerializeField]
        private FarmButtonPulse _pulse;
        [SerializeField]
        private Image _coinImage;

        private int? _slot;

        private InventoryFarm _farm;
        private FarmType _farmObjectType;
        private GameObject _farmObject;

        private float _progress;
        private float _coinFillingSpeed;
        private float _coinTimeLeft;

        public int BaseSlot => _baseSlot;

        /// <summary>
        /// The slot this view shows; the scene's base slot until a room assigns another one.
        /// </summary>
        public int Slot
        {
            get { return _slot ?? _baseSlot; }
            set { _slot = value; }
        }

        private void Awake()
        {
            _button.onClick.AddListener(OnClick);
            _coinImage.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (_coinFillingSpeed > 0 && _progress < 1f)
            {
                _progress = Mathf.Min(1f, _progress + _coinFillingSpeed * Time.deltaTime);
                _progressBar.SetProgress(_progress);
            }

            if (_coinTimeLeft > 0)
            {
                _coinTimeLeft -= Time.deltaTime;
                if (_coinTimeLeft <= 0)
                {
                    _coinImage.gameObject.SetActive(false);
                }
            }

            // The view scrolls with its room, so the farm object follows it.
            if (_farmObject != null)
            {
                _farmObject.transform.position = transform.position;
            }
        }

        private void OnDisable()
        {
            // A hidden view (e.g. a room returned to its pool) must not leave its farm on screen.
            FreeFarmObject();
        }

        public void SetFarm(InventoryFarm farm, Currency currency)
        {
            if (farm == null)
            {
                FreeFarmObject();
            }
            else if (_farmObject == null || farm != _farm || farm.FarmType != _farmObjectType)
            {
                FreeFarmObject();
                // An inactive view is not on screen; it gets its object when it is set up again.
                if (gameObject.activeInHierarchy)
                {
                    _farmObjectType = farm.FarmType;
                    _farmObject = FindObjectOfType<FarmSamplesContainer>().GetFarmObjectFromPool(_farmObjectType);
                    _farmObject.transform.position = transform.position;
                }
            }

            _farm = farm;

            _farmImage.gameObject.SetActive(farm != null);
            if (farm != null)
            {
                _farmImage.sprite = FindObjectOfType<FarmSpritesContainer>().GetFarmSprite(farm.FarmType, FarmViewSide.Top);
            }

            SetWorking(farm != null && farm.IsWorking());
        }

        public void SetWorking(bool working)
        {
            _pulse.Active = !working;
        }

        /// <summary>
        /// Shows progress, which then keeps growing by coinFillingSpeed per second until the next
        /// update from the farm (capped at 1).
        /// </summary>
        public void SetProgress(float progress, float coinFillingSpeed)
        {
            _progress = progress;
            _coinFillingSpeed = coinFillingSpeed;
            _progressBar.SetProgress(progress);
        }

        public void ShowFlyingCoin(Currency currency)
        {
            _coinImage.sprite = FindObjectOfType<CurrencySpritesContainer>().GetSmallCurrencySprite(currency);
            _coinImage.gameObject.SetActive(true);
            _coinTimeLeft = FlyingCoinTime;
        }

        private void FreeFarmObject()
        {
            if (_farmObject != null)
            {
                var samplesContainer = FindObjectOfType<FarmSamplesContainer>();
                if (samplesContainer != null)
                {
                    samplesContainer.FreeFarmObject(_farmObjectType, _farmObject);
                }
            }
            _farmObject = null;
        }

        private void OnClick()
        {
            FindObjectOfType<BitcoinDialogContainer>()
                .ShowInventoryDialog(BitcoinStaticContainer.FarmsController)
                .SetSlot(Slot);
        }
    }
}
