using Branovia.BitcoinDealer.App.Stores;
using Branovia.BitcoinDealer.Library.Data;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Common
{
    /// <summary>
    /// The persistent object that holds the game-wide services. The first one to wake up is
    /// kept across scenes; any later copy (a scene loaded again) destroys itself.
    /// </summary>
    public class StaticContainer : MonoBehaviour
    {
        private static StaticContainer _instance;

        public static DataHelper DataHelper { get; private set; }

        public static SoundPlayer SoundPlayer { get; private set; }

        public static PremPurchaseHelper PremPurchaseHelper { get; private set; }

        /// <summary>
        /// True when another live container was registered first. Read on demand, so it already
        /// holds in OnEnable of components woken before this container.
        /// </summary>
        public bool Redundant
        {
            get { return _instance != null && !ReferenceEquals(_instance, this); }
        }

        protected virtual void Awake()
        {
            if (Redundant)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
            DataHelper = GetComponent<DataHelper>();
            SoundPlayer = GetComponent<SoundPlayer>();
            PremPurchaseHelper = GetComponent<PremPurchaseHelper>();
            if (PremPurchaseHelper != null)
            {
                PremPurchaseHelper.PurchaseCompleted += OnApplyPurchase;
            }
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Called for every paid purchase, with its sku.
        /// </summary>
        protected virtual void OnApplyPurchase(string sku)
        {
        }

        protected virtual void OnDestroy()
        {
            if (!ReferenceEquals(_instance, this))
            {
                return;
            }

            _instance = null;
            if (!ReferenceEquals(PremPurchaseHelper, null))
            {
                PremPurchaseHelper.PurchaseCompleted -= OnApplyPurchase;
            }
        }
    }
}
