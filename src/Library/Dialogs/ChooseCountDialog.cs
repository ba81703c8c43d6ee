using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    /// <summary>
    /// A count typed on the dialog's keyboard; the apply button hands it to the apply handler,
    /// which decides whether to hide the dialog.
    /// </summary>
    public class ChooseCountDialog : Dialog
    {
        public delegate void ApplyHandler(Dialog dialog, long count);

        [SerializeField]
        protected KeyboardChooseCountView _countView;

        [SerializeField]
        protected Keyboard _keyboard;

        [SerializeField]
        protected Button _applyButton;

        private ApplyHandler _applyHandler;

        /// <summary>
        /// Subclasses that need an Awake override this and call base.Awake().
        /// </summary>
        protected virtual void Awake()
        {
            _countView.Keyboard = _keyboard;
        }

        protected override void Start()
        {
            base.Start();
            _applyButton.onClick.AddListener(OnApplyClicked);
        }

        public void SetApplyHandler(ApplyHandler applyHandler)
        {
            _applyHandler = applyHandler;
        }

        private void OnApplyClicked()
        {
            if (_applyHandler != null)
            {
                _applyHandler(this, _countView.Count);
            }
        }
    }
}
