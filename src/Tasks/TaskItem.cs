using System;
using Branovia.BitcoinDealer.App.Tutorial;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Tasks
{
	/// <summary>
	/// A tutorial task and the view that shows it.
	/// </summary>
	[Serializable]
	public class TaskItem
	{
		[SerializeField] private Task _task;
		[SerializeField] private HoleTaskView _view;

		public Task Task => _task;

		public HoleTaskView View => _view;
	}
}
