using System;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// An on-screen number pad: reports digits 0-9 and -1 for delete; the ok button hides it.
    /// </summary>
    public class Keyboard : MonoBehaviour
    {
        public const int DeleteKey = -1;

        /// <summary>
        /// Index = the digit the button types.
        /// </summary>
        [SerializeField]
        private Button[] _digitButtons;

        [SerializeField]
        private Button _deleteButton;

        [SerializeField]
        private Button _okButton;

        public event Action<int> KeyPressed;

        private void Awake()
        {
            if (_digitButtons != null)
            {
                for (int i = 0; i < _digitButtons.Length; i++)
                {
                    int digit = i;
                    if (_digitButtons[i] != null)
                    {
                        _digitButtons[i].onClick.AddListener(() => OnKeyPressed(digit));
                    }
                }
            }
            _deleteButton.onClick.AddListener(() => OnKeyPressed(DeleteKey));
            _okButton.onClick.AddListener(Hide);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides at once; used when a dialog is set up, before it is seen.
        /// </summary>
        public void HideImmediately()
        {
            gameObject.SetActive(false);
        }

        private void OnKeyPressed(int key)
        {
            if (KeyPressed != null)
            {
                KeyPressed(key);
            }
        }
    }
}
