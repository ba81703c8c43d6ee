/*
 * Decides which farm type each shop slot offers and keeps that choice in stored slot records.
 * UpdateSlots refills timed slots once their interval has passed since the later of the last
 * refill and the last purchase. OnFarmPurchased empties a slot and stamps the purchase time, which
 * starts that interval again. GetFarmType then reads the stored choice, or returns fixed premium
 * types and locked types for some slots. The unlocked and locked lists both keep the catalog order
 * of the normal farm types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Shop
{
	public static class ShopUtils
	{
		private const int BestTypesCount = 6;

		/// <summary>
		/// Intervals are in DateTime ticks of 100 ns each.
		/// </summary>
		private const long TopRowUpdateInterval = 36000000000L; // 1 hour
		private const long BotRowUpdateInterval = 864000000000L; // 24 hours

		private static readonly IReadOnlyList<ShopSlot> TopRandomSlots = 
			new List<ShopSlot>() {ShopSlot.Top1, ShopSlot.Top2, ShopSlot.Top3, ShopSlot.Top4}.AsReadOnly();
		
		private static readonly IReadOnlyList<ShopSlot> TopLockedSlots = 
			new List<ShopSlot>() {ShopSlot.Top5, ShopSlot.Top6}.AsReadOnly();
		
		private static readonly IReadOnlyList<ShopSlot> BotRegularSlots = 
			new List<ShopSlot>() {ShopSlot.Bot2, ShopSlot.Bot4, ShopSlot.Bot6}.AsReadOnly();
		
		private static readonly IReadOnlyList<ShopSlot> BotPremSlots = 
			new List<ShopSlot>() {ShopSlot.Bot1, ShopSlot.Bot3, ShopSlot.Bot4}.AsReadOnly();
		
		public static List<FarmType> GetBestFarmTypes()
		{
			var normal = new List<FarmType>();
			// Walks backwards and inserts at the front, so the result keeps catalog order and
			// holds the last six unlocked types; with ten unlocked types it returns the 5th
			// through the 10th.
			for (int i = FarmTypeItem.NormalFarmTypes.Count - 1; i >= 0; i--)
			{
				var farmType = FarmTypeItem.NormalFarmTypes[i];
				if (InventoryUtils.IsFarmUnlocked(farmType))
				{
					normal.Insert(0, farmType);
					
					if (normal.Count >= BestTypesCount)
						break;
				}
			}
			
			return normal;
		}

		public static List<FarmType> GetLockedFarmTypes()
		{
			var normal = new List<FarmType>();
			for (int i = FarmTypeItem.NormalFarmTypes.Count - 1; i >= 0; i--)
			{
				var farmType = FarmTypeItem.NormalFarmTypes[i];
				if (!InventoryUtils.IsFarmUnlocked(farmType))
				{
					normal.Insert(0, farmType);
				}
			}
			return normal;
		}

		public static List<FarmType> GetUnlockedFarmTypes()
		{
			var normal = new List<FarmType>();
			for (int i = FarmTypeItem.NormalFarmTypes.Count - 1; i >= 0; i--)
			{
				var farmType = FarmTypeItem.NormalFarmTypes[i];
				if (InventoryUtils.IsFarmUnlocked(farmType))
				{
					normal.Insert(0, farmType);
				}
			}
			return normal;
		}

		public static InventoryFarm CreateNewFarm(FarmType farmType)
		{
			// The farm starts with the catalog's full working money and price for its type.
			var farm = new InventoryFarm();
			farm.SetFarmType(farmType);

			var farmTypeItem = FarmTypeItem.Items[farmType];
			farm.SetWorkingMoneyLeft(farmTypeItem.WorkingMoney.Value);
			farm.SetPrice(farmTypeItem.Price.Value);
			return farm;
		}

		public static void UpdateSlots(List<FarmType> unlockedFarmTypes, List<FarmType> lockedTypes, bool forced = false)
		{
			var time = DateTime.UtcNow.Ticks;

			foreach (ShopSlot shopSlot in Enum.GetValues(typeof(ShopSlot)).Cast<ShopSlot>())
			{
				var slotState = GetSlotState(shopSlot);
				
				if (TopRandomSlots.Contains(shopSlot))
				{
					// The interval runs from the later of the purchase and refill times, so a
					// purchase also delays the next refill. forced skips the wait.
					if (time - Math.Max(slotState.RedeemTime, slotState.UpdateTime) >= TopRowUpdateInterval || forced)
					{
						// The int Range excludes its upper bound: with ten unlocked types it picks
						// index 0 to 3, and with three types it picks index 0 or 1.
						var random = UnityEngine.Random.Range(0, Math.Min(4, unlockedFarmTypes.Count - 1));
						slotState.FarmType = unlockedFarmTypes[random];
						slotState.UpdateTime = time;
						SaveSlotState(slotState);
					}
				}
				else if(lockedTypes.Count == 0 && TopLockedSlots.Contains(shopSlot))
				{
					if (time - Math.Max(slotState.RedeemTime, slotState.UpdateTime) >= TopRowUpdateInterval || forced)
					{
						// With ten unlocked types this picks index 4, 5 or 6.
						var random = UnityEngine.Random.Range(4, Math.Max(4, unlockedFarmTypes.Count - 3));
						slotState.FarmType = unlockedFarmTypes[random];
						slotState.UpdateTime = time;
						SaveSlotState(slotState);
					}
				}
				else if (BotRegularSlots.Contains(shopSlot))
				{
					if (time - Math.Max(slotState.RedeemTime, slotState.UpdateTime) >= BotRowUpdateInterval || forced)
					{
						// The bottom regular slots take the last three unlocked types in catalog
						// order: Bot2 gets the third from last, Bot4 the second from last and Bot6
						// the last.
						switch (shopSlot)
						{
							case ShopSlot.Bot2:
								slotState.FarmType = unlockedFarmTypes[unlockedFarmTypes.Count - 3];
								break;
							case ShopSlot.Bot4:
								slotState.FarmType = unlockedFarmTypes[unlockedFarmTypes.Count - 2];
								break;
							case ShopSlot.Bot6:
								slotState.FarmType = unlockedFarmTypes[unlockedFarmTypes.Count - 1];
								break;
							default:
								slotState.FarmType = FarmType.None;
								break;
						}
						slotState.UpdateTime = time;
						SaveSlotState(slotState);
					}
				}
			}
		}

		public static ShopSlotState GetSlotState(ShopSlot shopSlot)
		{
			return BitcoinStaticContainer.BitcoinDataHelper.GetShopSlotState(shopSlot);
		}

		public static void SaveSlotState(ShopSlotState slotState)
		{
			BitcoinStaticContainer.BitcoinDataHelper.Save(slotState);
		}

		public static void OnFarmPurchased(ShopSlot slot)
		{
			// Premium slots are skipped, since GetFarmType returns fixed types for them and never
			// reads their stored state.
			if (TopRandomSlots.Contains(slot) || TopLockedSlots.Contains(slot) || BotRegularSlots.Contains(slot))
			{
				var slotState = GetSlotState(slot);
				slotState.FarmType = FarmType.None;
				slotState.RedeemTime = DateTime.UtcNow.Ticks;
				SaveSlotState(slotState);
			}
		}

		public static FarmType GetFarmType(ShopSlot slot, List<FarmType> lockedTypes)
		{
			switch (slot)
			{
				case ShopSlot.Top1:
				case ShopSlot.Top2:
				case ShopSlot.Top3:
				case ShopSlot.Top4:
				case ShopSlot.Bot2:
				case ShopSlot.Bot4:
				case ShopSlot.Bot6:
					return GetSlotState(slot).FarmType;
				case ShopSlot.Top5:
					if (lockedTypes.Count > 0)
					{
						return lockedTypes[0];
					}
					return GetSlotState(slot).FarmType;
				case ShopSlot.Top6:
					if (lockedTypes.Count > 0)
					{
						// With a single locked type, both Top5 and Top6 show that same type.
						return lockedTypes[Math.Min(1, lockedTypes.Count - 1)];
					}
					return GetSlotState(slot).FarmType;
				case ShopSlot.Bot1:
					return FarmType.PremType1;
				case ShopSlot.Bot3:
					return FarmType.PremType2;
				case ShopSlot.Bot5:
					return FarmType.PremType3;
				default:
					throw new ArgumentOutOfRangeException(nameof(slot), slot, null);
			}
		}
	}
}
