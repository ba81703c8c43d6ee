/*
 * Task overlay that places its action button on the scene's TaskAnchor for the task, sizes it to
 * the scaled hole image, and provides a hole rectangle with a minimum size.
 */
using System.Linq;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Tasks
{
	public class ClickTaskView : HoleTaskView
	{
		public override void Setup(TaskItem taskItem)
		{
			base.Setup(taskItem);

			// First throws if no anchor in the scene matches the task.
			var anchor = FindObjectsOfType<TaskAnchor>().First(a => a.Task == taskItem.Task);

			_actionButton.transform.position = anchor.transform.position;

			var holeSize = _holeImage.GetComponent<RectTransform>().sizeDelta;
			var holeScale = _holeImage.GetComponent<RectTransform>().localScale;
			_actionButton.GetComponent<RectTransform>().sizeDelta = new Vector2(holeSize.x * holeScale.x, holeSize.y * holeScale.y);

			// Buttons on the right half (positive x) are mirrored horizontally.
			if (_actionButton.transform.position.x > 0)
			{
				_actionButton.transform.localScale = new Vector3(
					_actionButton.transform.localScale.x * -1f, 
					_actionButton.transform.localScale.y, 
					_actionButton.transform.localScale.z);
			}
		}

		protected override Rect GetHoleRect()
		{
			var holeRect = _holeImage.GetComponent<RectTransform>();
			float holeWidth = holeRect.sizeDelta.x * holeRect.localScale.x;
			float holeHeight = holeRect.sizeDelta.y * holeRect.localScale.y;
			var rect = new Rect(
				holeRect.position.x - holeWidth / 2f, holeRect.position.y - holeHeight / 2f, holeWidth, holeHeight);

			// Width below 3 is raised to 3. For a button at positive x, the rect grows evenly
			// about its centre, so width 2 with left edge 0 becomes -0.5..2.5. Otherwise the left
			// edge moves right by half the shortfall, giving 0.5..3.5.
			if (rect.width < 3f)
			{
				if (_actionButton.transform.position.x > 0f)
				{
					rect.position = new Vector2(rect.position.x - (3f - rect.width) / 2f, rect.position.y);
				}
				else
				{
					rect.position = new Vector2(rect.position.x + (3f - rect.width) / 2f, rect.position.y);
				}
				rect.width = 3f;
			}
			// Height below 2.4 grows evenly about the centre; for example, height 2 from 0 becomes
			// -0.2..2.2.
			if (rect.height < 2.4f)
			{
				rect.position = new Vector2(rect.position.x, rect.position.y - (2.4f - rect.height) / 2f);
				rect.height = 2.4f;
			}
			Debug.Log("[CTV] GetHoleRect : " + rect);
			return rect;
		}
	}
}
