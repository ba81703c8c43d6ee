// Stand-in for the ad service: every rewarded video counts as watched at once.
using System;
using UnityEngine;

namespace Branovia.BitcoinDealer.App
{
    public class AdsHelper : MonoBehaviour
    {
        /// <summary>Reports the rewarded video watched: calls <paramref name="onWatched"/> at once.</summary>
        public void PlayVideo(Action onWatched)
        {
            onWatched?.Invoke();
        }
    }
}
