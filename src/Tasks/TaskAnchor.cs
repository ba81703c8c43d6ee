using Branovia.BitcoinDealer.App.Tutorial;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Tasks
{
	/// <summary>
	/// Marks where on the scene a tutorial task points.
	/// </summary>
	public class TaskAnchor : MonoBehaviour
	{
		[SerializeField] private Task _task;

		public Task Task => _task;
	}
}
