using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    /// <summary>
    /// Base of every dialog: the close button hides it, and hiding destroys it.
    /// Declares no Awake, so subclasses can declare their own.
    /// </summary>
    public class Dialog : MonoBehaviour
    {
        public delegate void DialogHiddenHandler(Dialog dialog);

        [SerializeField]
        protected Button _closeButton;

        private DialogHiddenHandler _hiddenHandlers;
        private bool _hidden;

        protected virtual void Start()
        {
            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(Hide);
            }
        }

        /// <summary>
        /// Deactivates and destroys the dialog, then tells the hidden handlers. Only the first
        /// call has an effect.
        /// </summary>
        public virtual void Hide()
        {
            if (_hidden)
            {
                return;
            }

            _hidden = true;
            gameObject.SetActive(false);
            Destroy(gameObject);
            if (_hiddenHandlers != null)
            {
                _hiddenHandlers(this);
            }
        }

        /// <summary>
        /// A null handler is ignored.
        /// </summary>
        public void AddHiddenHandler(DialogHiddenHandler handler)
        {
            if (handler != null)
            {
                _hiddenHandlers += handler;
            }
        }
    }
}
