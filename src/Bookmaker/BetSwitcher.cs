/*
 * Two-state toggle for bet buttons: setting Active stores the flag and swaps the Image sprite on
 * the same GameObject between the active and inactive sprites. The sprite is left alone until
 * Active is first set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Bookmaker
{
    [RequireComponent(typeof(Button))]
    public class BetSwitcher : MonoBehaviour
    {

        [SerializeField]
        private Sprite _activeSprite;

        [SerializeField]
        private Sprite _inactiveSprite;

        private bool _active;
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                GetComponent<Image>().sprite = _active ? _activeSprite : _inactiveSprite;
            }
        }
    }
}
