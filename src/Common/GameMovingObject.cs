using UnityEngine;

namespace Branovia.BitcoinDealer.App.Common
{
    /// <summary>
    /// Slides its object to a point in a fixed time.
    /// </summary>
    public class GameMovingObject : MonoBehaviour
    {
        [SerializeField]
        private float _moveTime = 0.25f;

        private Vector3 _from;
        private Vector3 _to;
        private float _elapsed;
        private bool _moving;

        /// <summary>
        /// Jumps to from, then moves linearly to (to.x, to.y) keeping from's z.
        /// </summary>
        public void Move(Vector3 from, Vector2 to)
        {
            _from = from;
            _to = new Vector3(to.x, to.y, from.z);
            _elapsed = 0;
            _moving = true;
            transform.position = from;
        }

        private void Update()
        {
            if (!_moving)
            {
                return;
            }

            _elapsed += Time.deltaTime;
            float t = _moveTime > 0 ? Mathf.Clamp01(_elapsed / _moveTime) : 1f;
            transform.position = Vector3.Lerp(_from, _to, t);
            if (t >= 1f)
            {
                _moving = false;
            }
        }
    }
}
