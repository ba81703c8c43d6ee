/*
 * Animates a clicking hand by switching between two images every _interval seconds while its
 * GameObject is active. SetActive records the flag and shows or hides the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Tasks
{
	public class AutoClicker : MonoBehaviour
	{
		[SerializeField] Image _upImage;
		[SerializeField] Image _downImage;

		private bool _active = false;

		public bool Active => _active;

		public void SetActive(bool active)
		{
			_active = active;

			if (_active)
			{
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		[SerializeField]
		private float _interval = 0.1f;

		void OnEnable()
		{
			// Deactivating the object stops its coroutines, so each enable starts a new loop
			// beginning with the up image.
			StartCoroutine(TypeProgram());
		}

		IEnumerator<WaitForSeconds> TypeProgram()
		{
			for (;;)
			{
				_upImage.gameObject.SetActive(true);
				_downImage.gameObject.SetActive(false);
				yield return new WaitForSeconds(_interval);
				_upImage.gameObject.SetActive(false);
				_downImage.gameObject.SetActive(true);
				yield return new WaitForSeconds(_interval);
			}
		}
	}
}
