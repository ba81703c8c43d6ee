/*
 * Looks up sprites by casting the Currency to an index, so each array needs one entry per enum
 * value, in enum order, with None at 0.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Currencies
{
    public class CurrencySpritesContainer : MonoBehaviour
    {
        [Tooltip("Order by Currency enum")]
        [SerializeField]
        private Sprite[] _bigSprites;
        [Tooltip("Order by Currency enum")]
        [SerializeField]
        private Sprite[] _smallSprites;

        public Sprite GetBigCurrencySprite(Currency currency)
        {
            // For example, Monero is 5, so its sprite is at index 5.
            return _bigSprites[(int) currency];
        }

        public Sprite GetSmallCurrencySprite(Currency currency)
        {
            return _smallSprites[(int) currency];
        }
    }
}
