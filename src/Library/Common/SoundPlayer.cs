/*
 * Plays named clips from Resources through the AudioSource on the same object, which
 * RequireComponent adds.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Common
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundPlayer : MonoBehaviour
    {
        private AudioSource _audioSource;

        /// <summary>
        /// Plays the clip Resources/Sounds/&lt;name&gt; once.
        /// </summary>
        public void PlaySound(string name)
        {
            // The source is looked up on the first play and then reused.
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            _audioSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
        }
    }
}
