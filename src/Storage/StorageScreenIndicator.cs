/*
 * One dot in the storage screen indicator row; it shows a highlighted or blocked state and reports
 * clicks with its screen number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Storage
{
	public class StorageScreenIndicator : MonoBehaviour
	{
		public delegate void ClickedHandler(StorageScreenIndicator view, int number);

		[SerializeField] private Button _button;
		[SerializeField] private Image _highlightImage;
		[SerializeField] private Image _blockedImage;


		private ClickedHandler _onClick;
		private int _number;
		
		private void Start()
		{
			// The handler is read at click time, so a later Setup changes the target without
			// adding another listener.
			_button.onClick.AddListener(() => { _onClick(this, _number); });
		}

		public void Setup(int number, bool highlighted, bool blocked, ClickedHandler onClick)
		{
			_number = number;
			 _onClick = onClick;

			 _highlightImage.gameObject.SetActive(highlighted);
			 _blockedImage.gameObject.SetActive(!highlighted && blocked);

		}
	}
}
