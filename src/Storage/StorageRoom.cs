/*
 * A storage room screen holding a fixed set of FarmView children. Setup assigns its screen number
 * and offsets each farm's Slot from the room's starting slot.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Farming;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Storage
{
	public class StorageRoom : MonoBehaviour
	{
		public const int FarmsCount = 25;
		
		/// <summary>
		/// int.MinValue marks a room that has no screen yet.
		/// </summary>
		private int _screenNumber = int.MinValue;
		private int _prevSlot = 0;
		private List<FarmView> _farmViews;

		private void Awake()
		{
			_farmViews = GetComponentsInChildren<FarmView>().ToList();
		}

		public void Setup(int screenNumber, int prevSlot)
		{
			_screenNumber = screenNumber;
			foreach (var farmView in _farmViews)
			{
				farmView.Slot = prevSlot + farmView.BaseSlot;
			}
		}
		
		public int ScreenNumber => _screenNumber;
	}
}
