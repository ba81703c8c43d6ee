/*
 * Pulses the object's x and y scale between _minScale and _maxScale while Active is set. Turning
 * Active off snaps the scale back to one.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class FarmButtonPulse : MonoBehaviour
    {
        [SerializeField]
        private float _minScale = 0.9f;
        [SerializeField]
        private float _maxScale = 1.1f;
        
        private float _midScale;
        private float _amplitude;
        
        private bool _active;
        public bool Active
        {
            get { return _active; }
            set
            {
                if (value)
                {
                    // Resetting the timer starts each pulse at the middle scale, where the sine is
                    // zero.
                    _timer = 0;
                }
                else
                {
                    transform.localScale = Vector3.one;
                }

                _active = value;
            }
        }

        private float _timer;
        private float _scale;
        
        private void Awake()
        {
            // With the defaults 0.9 and 1.1 this gives an amplitude of 0.1 and a middle of 1.0.
            _amplitude = (_maxScale - _minScale) / 2;
            _midScale = _minScale + _amplitude;
        }

        private void Update()
        {
            if (_active)
            {
                _timer += Time.deltaTime;
                // Multiplying by 4π gives two full pulses per second, and z is kept at 1.
                _scale = _midScale + Mathf.Sin(_timer * Mathf.PI * 4) * _amplitude;
                transform.localScale = new Vector3(_scale, _scale, 1);
            }
        }
    }
}
