/*
 * Shows a localized title and message with up to three buttons. Awake wires the buttons, and each
 * setter returns the dialog, so calls can be chained before showing, as DialogsContainer does. The
 * positive and negative buttons run the handlers added so far and then call Hide, which inherited
 * from Dialog takes effect only once.
 */
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    /// <summary>
    /// A title, a message and up to three buttons. Each button calls its handlers, then hides the
    /// dialog; the neutral button only hides it.
    /// </summary>
    public class ThreeButtonDialog : Dialog
    {
        public delegate void PositiveHandler();

        public delegate void NegativeHandler();

        [SerializeField]
        private LocalizedText _titleText;

        [SerializeField]
        private LocalizedText _messageText;

        [SerializeField]
        private Button _positiveButton;

        [SerializeField]
        private Button _negativeButton;

        [SerializeField]
        private Button _neutralButton;

        /// <summary>
        /// These multicast delegates stay null until a first handler is added.
        /// </summary>
        private PositiveHandler _positiveHandlers;
        private NegativeHandler _negativeHandlers;

        private void Awake()
        {
            _positiveButton.onClick.AddListener(OnPositiveClicked);
            _negativeButton.onClick.AddListener(OnNegativeClicked);
            // The neutral button runs no handlers.
            _neutralButton.onClick.AddListener(Hide);
        }

        public ThreeButtonDialog SetTitle(string key, params object[] args)
        {
            _titleText.SetText(key, args);
            return this;
        }

        public ThreeButtonDialog SetMessage(string key, params object[] args)
        {
            _messageText.SetText(key, args);
            return this;
        }

        public ThreeButtonDialog SetNeutralEnabled(bool enabled)
        {
            // Disabling only hides the button object, and its listener stays attached.
            _neutralButton.gameObject.SetActive(enabled);
            return this;
        }

        public ThreeButtonDialog SetNegativeEnabled(bool enabled)
        {
            _negativeButton.gameObject.SetActive(enabled);
            return this;
        }

        /// <summary>
        /// A null handler is ignored.
        /// </summary>
        public ThreeButtonDialog AddPositiveHandler(PositiveHandler handler)
        {
            if (handler != null)
            {
                // Each call combines into the delegate, so a handler added twice runs twice.
                _positiveHandlers += handler;
            }
            return this;
        }

        /// <summary>
        /// A null handler is ignored.
        /// </summary>
        public ThreeButtonDialog AddNegativeHandler(NegativeHandler handler)
        {
            if (handler != null)
            {
                _negativeHandlers += handler;
            }
            return this;
        }

        private void OnPositiveClicked()
        {
            if (_positiveHandlers != null)
            {
                // The handlers run before Hide, while the dialog is still active and before the
                // hidden handlers run.
                _positiveHandlers();
            }
            // The dialog hides even when no handler was added.
            Hide();
        }

        private void OnNegativeClicked()
        {
            if (_negativeHandlers != null)
            {
                _negativeHandlers();
            }
            Hide();
        }
    }
}
