using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Tasks
{
	/// <summary>
	/// Tutorial overlay with a hole over the thing to press. Every frame the hole is set to
	/// GetHoleRect(), so a subclass can reshape it.
	/// </summary>
	public class HoleTaskView : MonoBehaviour
	{
		[SerializeField] protected Button _actionButton;
		[SerializeField] protected Image _holeImage;

		public virtual void Setup(TaskItem taskItem)
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// The hole's world rectangle: centred on its position, sized by sizeDelta times scale.
		/// </summary>
		protected virtual Rect GetHoleRect()
		{
			var holeRect = _holeImage.GetComponent<RectTransform>();
			float width = holeRect.sizeDelta.x * holeRect.localScale.x;
			float height = holeRect.sizeDelta.y * holeRect.localScale.y;
			return new Rect(holeRect.position.x - width / 2f, holeRect.position.y - height / 2f, width, height);
		}

		private void Update()
		{
			var rect = GetHoleRect();
			var holeRect = _holeImage.GetComponent<RectTransform>();
			holeRect.position = new Vector3(rect.center.x, rect.center.y, holeRect.position.z);
			holeRect.sizeDelta = new Vector2(rect.width / holeRect.localScale.x, rect.height / holeRect.localScale.y);
		}
	}
}
