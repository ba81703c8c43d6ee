using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Tutorial;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Tasks
{
	/// <summary>
	/// Walks the player through the tutorial: buy a farm, place it, change its currency. Shows the
	/// view of the current task and completes it when the player does it.
	/// </summary>
	public class TaskController : MonoBehaviour
	{
		[SerializeField] private TaskItem[] _taskItems;

		private void Start()
		{
			ShowCurrentTask();
		}

		public void OnFarmPurchased(FarmType farmType)
		{
			CompleteTask(Task.BuyFarm);
		}

		public void OnFarmApplied(FarmType farmType)
		{
			CompleteTask(Task.ApplyFarm);
		}

		public void OnCurrencyChanged(Currency currency)
		{
			CompleteTask(Task.ChangeCurrency);
		}

		/// <summary>
		/// Only the current task can be completed; changing the currency is the last step and
		/// finishes the tutorial.
		/// </summary>
		private void CompleteTask(Task task)
		{
			if (TaskUtils.GetCurrentTask() != task)
			{
				return;
			}

			TaskUtils.SetTaskCompleted(task);
			if (task == Task.ChangeCurrency)
			{
				TaskUtils.SetTaskCompleted(Task.Finish);
			}

			ShowCurrentTask();
		}

		private void ShowCurrentTask()
		{
			bool finished = TaskUtils.IsTaskCompleted(Task.Finish);
			var currentTask = TaskUtils.GetCurrentTask();

			// Others first: several tasks may share one view.
			foreach (var taskItem in _taskItems)
			{
				if ((finished || taskItem.Task != currentTask) && taskItem.View != null)
				{
					taskItem.View.gameObject.SetActive(false);
				}
			}

			if (finished)
			{
				return;
			}

			foreach (var taskItem in _taskItems)
			{
				if (taskItem.Task == currentTask && taskItem.View != null)
				{
					taskItem.View.Setup(taskItem);
				}
			}
		}
	}
}
