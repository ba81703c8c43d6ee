/*
 * Runs the horizontally scrolling storage location. Screen 0 comes first, screens 1 to the room
 * count hold rooms, and the screen after the last room holds the tail with the buy-room offer.
 * Buttons, swipes and indicator clicks call SetCurrentScreen, which moves the parent object. Each
 * frame, UpdateRooms works out which screen is centred and keeps pooled room objects only for that
 * screen and its two neighbours. Buying a room charges money, stores the new count through
 * StorageUtils, restarts the farms controller, then refreshes the tail, indicators and rooms. The
 * scene also acts as the list adapter for the screen indicators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Common;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.Utils;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Branovia.BitcoinDealer.App.Storage
{
	public class StorageScene : MonoBehaviour, ListView.IListAdapter
	{
		/// <summary>
		/// World-space width of one screen; screen n sits at n times this width along x.
		/// </summary>
		private const float ScreenWidth = 15.5f;

		[SerializeField] private Button _pcButton;
		[SerializeField] private Button _leftButton;
		[SerializeField] private Button _rightButton;
		[SerializeField] private SwipeDetector _swipeDetector;

		[SerializeField] private LocalizedText _cleanRoomPriceText;
		[SerializeField] private Button _buyRoomButton;
		[SerializeField] private GameObject _tailObject;

		[SerializeField] private GameObject _roomObject;
		[SerializeField] private GameMovingObject _parentObject;
		
		[SerializeField] private ListView _screenIndicators;

		private readonly List<GameObject> _rooms = new List<GameObject>();
		private FarmViewsController _farmViewsController;

		private GameObjectPool _roomsPool;

		private Vector3 _initParentPosition;
		private ObusfactedLong _roomPrice;
		private ObusfactedLong _maxRoomsCount;

		private int _roomsCount = 0;
		private int _currentScreen = 0;
		private int _lastCenterScreenNumber = 0;
		
		private void Awake()
		{
			_roomPrice = new ObusfactedLong(50000L);
			_maxRoomsCount = new ObusfactedLong(42L);
			
			_farmViewsController = FindObjectOfType<FarmViewsController>();

			// The template room itself goes into the pool, then three rooms are taken: one for the
			// centre screen and one for each neighbour.
			_roomsPool = new GameObjectPool(_roomObject, _parentObject.transform);
			_roomsPool.Free(_roomObject);
			for (int i = 0; i < 3; i++)
			{
				_rooms.Add(_roomsPool.Obtain());
			}

			_farmViewsController.ReloadViews();
			
			_initParentPosition = _parentObject.transform.position;
			SetCurrentScreen(0);
			Init();
		}

		private void Init()
		{
			// The saved room count is capped at the maximum of 42.
			_roomsCount = (int)System.Math.Min(StorageUtils.GetRoomsCount(), _maxRoomsCount.Value);
			UpdateTailPosition();
			UpdateRooms(true);
		}

		public void Restart()
		{
			for (int i = _rooms.Count - 1; i >= 0; i--)
			{
				_roomsPool.Free(_rooms[i]);
				_rooms.RemoveAt(i);
			}
			
			Init();
			SetCurrentScreen(0);
		}

		private void Start()
		{
			_pcButton.onClick.AddListener(() => { FindObjectOfType<BitcoinCommonScene>().ChangeLocation(Location.StorageComp); });
			_buyRoomButton.onClick.AddListener(TryBuyNewRoom);
			
			_leftButton.onClick.AddListener(() => { SetCurrentScreen(_currentScreen - 1); });
			_rightButton.onClick.AddListener(() => { SetCurrentScreen(_currentScreen + 1); });
			_swipeDetector.OnSwipe += OnSwipe;

			_screenIndicators.SetAdapter(this);
		}

		private void Update()
		{
			UpdateRooms(false);
		}


		private void OnSwipe(SwipeDetector.SwipeDirection direction)
		{
			Debug.Log("[StorageScane] OnSwipe : " + direction);

			// Swipes are ignored while any dialog is open, so they do not move the screens behind
			// it.
			if (FindObjectOfType<BitcoinDialogContainer>().HasActiveDialog())
			{
				return;
			}
			
			switch (direction)
			{
				// A rightward swipe shows the previous screen and a leftward swipe shows the next
				// one, stopping at the first or last indicator.
				case SwipeDetector.SwipeDirection.Right:
				{
					if (_currentScreen > 0)
					{
						SetCurrentScreen(_currentScreen - 1);						
					}
					break;
				}
				case SwipeDetector.SwipeDirection.Left:
				{
					if (_currentScreen < GetItemsCount()-1)
					{
						SetCurrentScreen(_currentScreen + 1);
					}
					break;
				}
			}
		}

		private void UpdateTailPosition()
		{
			// The tail sits one screen past the last room; with 3 rooms it is at 15.5 * 4 = 62.
			_tailObject.transform.localPosition = new Vector3(ScreenWidth*(1 + _roomsCount), 0f);
			long realCost = GetNewRoomPrice(_roomsCount);

			// Once the cap is reached, the price text is replaced and the buy button is hidden.
			if (_roomsCount < _maxRoomsCount.Value)
			{
				_cleanRoomPriceText.SetText("money_format", realCost);
				_buyRoomButton.gameObject.SetActive(true);
			}
			else
			{
				_cleanRoomPriceText.SetText("StorageScene_clear_max_count");
				_buyRoomButton.gameObject.SetActive(false);
			}
		}

		private void TryBuyNewRoom()
		{
			FindObjectOfType<BitcoinDialogContainer>().ShowTwoButtonsDialog("StorageScene_buy_room_title", new object[0],
				"StorageScene_buy_room_message", new object[] { GetNewRoomPrice(_roomsCount) },
				() =>
				{
					// Price and balance are read again when the player confirms, so the charge
					// uses the room count and money at that moment, not when the dialog opened.
					long realCost = GetNewRoomPrice(_roomsCount);
					if (CurrencyUtils.GetMoneyCount() >= realCost)
					{
						CurrencyUtils.AddMoneyCount(-realCost);
						StorageUtils.AddRoom();
						BitcoinStaticContainer.FarmsController.Restart();
						OnNewRoomPurchased();

						Messenger.Broadcast("MessengerKeys_money_count_changed");
					}
					else
					{
						FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
					}
				}, null);
		}

		private long GetNewRoomPrice(long position)
		{
			// The base price of 50000 is multiplied by MathA.Fibonacci at the current room count
			// plus three.
			return _roomPrice.Value * MathA.Fibonacci(position+3);
		}

		private void OnNewRoomPurchased()
		{
			_roomsCount++;
			// Re-applying the current screen with the new count updates the clamp range and the
			// right button.
			SetCurrentScreen(_currentScreen);
			_screenIndicators.OnItemsChanged();
			
			UpdateTailPosition();
			UpdateRooms(true);
		}

		private void SetCurrentScreen(int screen)
		{
			// Clamps the screen to 0..roomsCount+2. The right button is hidden from roomsCount+1
			// onward, so the buttons cannot step past the tail screen.
			screen = Mathf.Clamp(screen, 0, _roomsCount+2);
			_currentScreen = screen;
			// The target x is the initial x minus one screen width per screen; for example, screen
			// 2 is 31 units to the left.
			_parentObject.Move(_parentObject.transform.position, new Vector2(_initParentPosition.x - ScreenWidth*_currentScreen, _initParentPosition.y));
			_leftButton.gameObject.SetActive(screen > 0);
			_rightButton.gameObject.SetActive(screen < _roomsCount+1);
			
			_screenIndicators.OnItemsChanged();
		}

		private void UpdateRooms(bool forced)
		{
			// The centre screen is derived from the parent's x; at x = -31 it is screen 2.
			int centerScreenNumber =
				Mathf.RoundToInt(-_parentObject.transform.position.x / ScreenWidth);

			// Unless forced, the rebuild runs only when the centred screen changes, so most calls
			// from Update return here.
			if (_lastCenterScreenNumber == centerScreenNumber && !forced)
			{
				return;
			}

			for (int i = _rooms.Count-1; i >= 0; i--)
			{
				var room = _rooms[i];
				var storageRoom = room.GetComponent<StorageRoom>();

				// Rooms more than one screen from the centre go back to the pool. They are parked
				// away from view and reset to the unassigned screen number, with slot offset minus
				// FarmsCount.
				if (storageRoom.ScreenNumber < centerScreenNumber - 1 || 
				    storageRoom.ScreenNumber > centerScreenNumber + 1)
				{
					_roomsPool.Free(room);
					room.transform.position = new Vector3(ScreenWidth, 25.6f);
					room.GetComponent<StorageRoom>().Setup(int.MinValue, -StorageRoom.FarmsCount);
					_rooms.RemoveAt(i);
				}
			}

			for (int screenNumber = centerScreenNumber-1; screenNumber <= centerScreenNumber+1; screenNumber++)
			{
				// Screen numbers are one ahead of room indices because screen 0 holds no room. A
				// room is only added for an index within the room count whose screen has no live
				// room yet.
				int actualScreenNumber = screenNumber-1;
				if (actualScreenNumber >= 0 && 
				    actualScreenNumber < _roomsCount &&
				    _rooms.All(room => room.GetComponent<StorageRoom>().ScreenNumber != screenNumber))
				{
					var gameObject = _roomsPool.Obtain();
					gameObject.transform.localPosition = new Vector3(ScreenWidth * screenNumber, 0f);
					// Farm slots start at 19 plus 25 per earlier room, so the room on screen 2
					// (index 1) gets offset 44.
					int prevSlot = 19 + actualScreenNumber * StorageRoom.FarmsCount;
					gameObject.GetComponent<StorageRoom>().Setup(screenNumber, prevSlot);

					if (!gameObject.activeSelf)
					{
						gameObject.SetActive(true);
					}
					
					_rooms.Add(gameObject);
				}
			}
			
			// After rooms change, farm views are rebound to their new slots and refreshed.
			_farmViewsController.RebindViews();
			BitcoinStaticContainer.FarmsController.UpdateFarmViews();

			_lastCenterScreenNumber = centerScreenNumber;
		}

		public int GetItemsCount()
		{
			// One indicator per room, plus screen 0 and the tail screen.
			return _roomsCount + 2;
		}

		public void SetupView(int i, GameObject itemObject)
		{
			// The current screen is highlighted and the last indicator (the tail) is marked
			// blocked. A click moves to that indicator's screen unless it is already current.
			itemObject.GetComponent<StorageScreenIndicator>().Setup(i, _currentScreen == i, GetItemsCount()-1 == i, (view, number) =>
			{
				if (_currentScreen != number)
				{
					SetCurrentScreen(number);
				}
			});
		}
	}
}
