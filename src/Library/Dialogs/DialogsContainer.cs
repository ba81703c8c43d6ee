using System;
using System.Collections.Generic;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    /// <summary>
    /// Shows dialogs under its own transform and knows which of them are still open. Toasts and
    /// the one/two-button dialogs come from the prefabs it holds.
    /// </summary>
    public class DialogsContainer : MonoBehaviour
    {
        private const float ToastDuration = 2f;

        /// <summary>
        /// Its root carries the LocalizedText that shows the toast's text.
        /// </summary>
        [SerializeField]
        private GameObject _toastPrefab;

        [SerializeField]
        private GameObject _threeButtonDialogPrefab;

        private readonly List<Dialog> _activeDialogs = new List<Dialog>();

        /// <summary>
        /// Puts the dialog object under this container and activates it; its Dialog counts as
        /// active until it hides.
        /// </summary>
        protected void ShowDialog(GameObject dialogGameObject)
        {
            var dialog = dialogGameObject.GetComponent<Dialog>();
            if (dialog != null)
            {
                _activeDialogs.Add(dialog);
                dialog.AddHiddenHandler(OnDialogHidden);
            }
            dialogGameObject.transform.SetParent(transform, false);
            dialogGameObject.SetActive(true);
        }

        public bool HasActiveDialog()
        {
            // A dialog destroyed without hiding no longer counts.
            _activeDialogs.RemoveAll(dialog => dialog == null);
            return _activeDialogs.Count > 0;
        }

        /// <summary>
        /// Shows the localized text for a while; a toast is not a dialog.
        /// </summary>
        public void ShowToast(string key, params object[] args)
        {
            var toast = Instantiate(_toastPrefab, transform);
            toast.SetActive(true);
            toast.GetComponent<LocalizedText>().SetText(key, args);
            Destroy(toast, ToastDuration);
        }

        public void ShowOneButtonDialog(string title, string message)
        {
            ShowOneButtonDialog(title, new object[0], message, new object[0]);
        }

        /// <summary>
        /// Only the positive button is shown; it just closes the dialog.
        /// </summary>
        public void ShowOneButtonDialog(string title, object[] titleArgs, string message, object[] messageArgs)
        {
            var dialogGameObject = Instantiate(_threeButtonDialogPrefab);
            dialogGameObject.GetComponent<ThreeButtonDialog>()
                .SetTitle(title, titleArgs)
                .SetMessage(message, messageArgs)
                .SetNegativeEnabled(false)
                .SetNeutralEnabled(false);
            ShowDialog(dialogGameObject);
        }

        public void ShowTwoButtonsDialog(string title, string message, Action onPositive)
        {
            ShowTwoButtonsDialog(title, new object[0], message, new object[0], onPositive);
        }

        /// <summary>
        /// Positive and negative buttons; each calls its handler (when given) and closes the dialog.
        /// </summary>
        public void ShowTwoButtonsDialog(string title, object[] titleArgs, string message, object[] messageArgs,
            Action onPositive, Action onNegative = null)
        {
            var dialogGameObject = Instantiate(_threeButtonDialogPrefab);
            dialogGameObject.GetComponent<ThreeButtonDialog>()
                .SetTitle(title, titleArgs)
                .SetMessage(message, messageArgs)
                .SetNeutralEnabled(false)
                .AddPositiveHandler(onPositive != null ? new ThreeButtonDialog.PositiveHandler(onPositive) : null)
                .AddNegativeHandler(onNegative != null ? new ThreeButtonDialog.NegativeHandler(onNegative) : null);
            ShowDialog(dialogGameObject);
        }

        private void OnDialogHidden(Dialog dialog)
        {
            _activeDialogs.Remove(dialog);
        }
    }
}
