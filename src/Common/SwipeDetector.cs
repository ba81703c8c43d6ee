/*
 * Records where mouse button 0 went down. On release, it raises OnSwipe with Left or Right if the
 * movement was mainly horizontal and at least _minDistance long.
 */
using System;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Common
{
    /// <summary>
    /// Reports horizontal swipes made with the mouse or a finger.
    /// </summary>
    public class SwipeDetector : MonoBehaviour
    {
        public enum SwipeDirection
        {
            Left,
            Right,
        }

        public Action<SwipeDirection> OnSwipe;

        [SerializeField]
        private float _minDistance = 50f;

        private Vector3 _startPosition;
        private bool _pressed;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _startPosition = Input.mousePosition;
                _pressed = true;
            }

            // _pressed ignores a release whose press this component never saw, so a stale start
            // position is not used.
            if (Input.GetMouseButtonUp(0) && _pressed)
            {
                _pressed = false;
                Vector3 delta = Input.mousePosition - _startPosition;
                // Only a mostly horizontal move long enough counts.
                if (Mathf.Abs(delta.x) >= _minDistance && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    // A negative x means Left. For example, delta (-80, 20) with a minimum of 50
                    // gives Left, while (40, 5) raises nothing.
                    OnSwipe?.Invoke(delta.x < 0 ? SwipeDirection.Left : SwipeDirection.Right);
                }
            }
        }
    }
}
