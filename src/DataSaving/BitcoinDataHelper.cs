/*
 * Keeps an in-memory cache of each saved game record type and mirrors every change to the base
 * class's Data store. Id-keyed records get a new id from a per-type counter when saved with Id 0,
 * and slot records are keyed by their Slot. Load and ApplyData both fill the caches first and then
 * run three one-time migrations, each guarded by a stored long flag. The migrations must come last
 * because they walk the farm and flea-market caches and save through the same Save and Delete
 * methods. GetData and ApplyData round-trip every cache as JSON arrays keyed by the record type's
 * full name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Bookmaker;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Office;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.FleaMarket;
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.Data;
using Newtonsoft.Json;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    /// <summary>
    /// The Save methods rely on each _max*Id counter being at least the largest id in its cache.
    /// That way an id handed out to a new record is not already taken in that cache.
    /// </summary>
    public class BitcoinDataHelper : DataHelper
    {
        #region Fields

        /// <summary>
        /// Keys for GetLong/SetLong. A stored value above 0 means that migration has already run,
        /// and it is then skipped on every later Load or ApplyData.
        /// </summary>
        private const string Update000400Processed = "BitcoinDataHelper_update_000400_processsed";
        private const string Update000403Processed = "BitcoinDataHelper_update_000403_processsed";
        private const string Update000500Processed = "BitcoinDataHelper_update_000500_processsed";
        /// <summary>
        /// Each id-keyed cache maps a record's Id to the record itself. Save and Delete keep it in
        /// step with Data.
        /// </summary>
        private readonly IDictionary<int, InventoryFarm> _inventoryFarms = new Dictionary<int, InventoryFarm>();
        /// <summary>
        /// Keyed by the state's Slot number rather than by an id, so at most one state is held per
        /// slot.
        /// </summary>
        private readonly IDictionary<int, FarmSlotState> _slotStates = new Dictionary<int, FarmSlotState>();
        private readonly IDictionary<int, OrderData> _orderDatas = new Dictionary<int, OrderData>();
        private readonly IDictionary<int, Package> _packages = new Dictionary<int, Package>();
        private readonly IDictionary<int, FleaMarketProduct> _fleaMarketProducts = new Dictionary<int, FleaMarketProduct>();
        private readonly IDictionary<int, OfficeOrderData> _officeOrderDatas = new Dictionary<int, OfficeOrderData>();
        private readonly IDictionary<int, OfficePackage> _officePackages = new Dictionary<int, OfficePackage>();
        /// <summary>
        /// After LoadOfficeOrderSlotStates this holds an entry for every OfficeOrderSlot value
        /// except None.
        /// </summary>
        private readonly IDictionary<OfficeOrderSlot, OfficeOrderSlotState> _officeOrderSlotStates = new Dictionary<OfficeOrderSlot, OfficeOrderSlotState>();
        private readonly IDictionary<int, OfficeRequest> _officeRequests = new Dictionary<int, OfficeRequest>();
        private readonly IDictionary<int, Bet> _bets = new Dictionary<int, Bet>();
        /// <summary>
        /// A list rather than a dictionary because rate changes carry no id. Save appends, so the
        /// same change saved twice appears twice.
        /// </summary>
        private readonly List<RateChange> _rateChanges = new List<RateChange>();
        private readonly IDictionary<ShopSlot, ShopSlotState> _shopSlotStates = new Dictionary<ShopSlot, ShopSlotState>();
        /// <summary>
        /// Highest id seen in the store or handed out so far; the next new record gets this value
        /// plus one. For example, stored farm ids 3 and 7 leave this at 7, and the next new farm
        /// becomes 8.
        /// </summary>
        private int _maxFarmId;
        private int _maxOrderDataId;
        private int _maxPackageId;
        private int _maxFleaMarketProductId;
        private int _maxOfficeOrderDataId;
        private int _maxOfficePackageId;
        private int _maxOfficeRequestId;
        private int _maxBetId;

        #endregion

        #region Methods: protected

        /// <summary>
        /// These types go to BitcoinSqlDataContainer in GetNewDataContainer. A new record type
        /// needs an entry here and matching handling in Load, Clear, GetData and ApplyData.
        /// </summary>
        protected override List<Type> GetDatabaseTypes()
        {
            var list = base.GetDatabaseTypes();
            list.Add(typeof (InventoryFarm));
            list.Add(typeof (FarmSlotState));
            list.Add(typeof (OrderData));
            list.Add(typeof (Package));
            list.Add(typeof (FleaMarketProduct));
            list.Add(typeof (OfficeOrderData));
            list.Add(typeof (OfficePackage));
            list.Add(typeof (OfficeOrderSlotState));
            list.Add(typeof (OfficeRequest));
            list.Add(typeof (Bet));
            list.Add(typeof (RateChange));
            list.Add(typeof (ShopSlotState));
            return list;
        }

        /// <summary>
        /// base.Load runs before the caches are filled from Data. The migrations run only after
        /// every cache is filled, since they enumerate _inventoryFarms and _fleaMarketProducts.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            LoadInventoryFarms();
            LoadSlotStates();
            LoadOrderData();
            LoadPackages();
            LoadFleaMarketProducts();
            LoadOfficeOrderData();
            LoadOfficePackages();
            LoadOfficeOrderSlotStates();
            LoadOfficeRequests();
            LoadBets();
            LoadRateChanges();
            LoadShopSlotStates();
            // Run in this fixed order. 000400 and 000403 rewrite every farm, and 000500 needs the
            // farm cache to look up each product's farm.
            Process000400UpdateIfNeed();
            Process000403UpdateIfNeed();
            Process000500UpdateIfNeed();
        }

        protected override IDataContainer GetNewDataContainer()
        {
            // Passes the SimpleSQLManager component found via GetComponent together with the full
            // type list from GetDatabaseTypes.
            return new BitcoinSqlDataContainer(GetComponent<SimpleSQLManager>(), GetDatabaseTypes().ToArray());
        }

        #endregion

        #region Methods: public

        /// <summary>
        /// Only the caches are emptied. The _max*Id counters keep their values, so ids assigned
        /// after a Clear continue from the previous highest value.
        /// </summary>
        public override void Clear()
        {
            _inventoryFarms.Clear();
            _slotStates.Clear();
            _orderDatas.Clear();
            _packages.Clear();
            _fleaMarketProducts.Clear();
            _officeOrderDatas.Clear();
            _officePackages.Clear();
            _officeOrderSlotStates.Clear();
            _officeRequests.Clear();
            _bets.Clear();
            _rateChanges.Clear();
            _shopSlotStates.Clear();
            base.Clear();
        }

        /// <summary>
        /// Adds one JSON array per record type to whatever base.GetData returns. Slot dictionaries
        /// lose their keys here, but each state carries its own Slot, which is what ApplyData's
        /// Save calls re-key on.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            var res = base.GetData();
            res[typeof (InventoryFarm).FullName] = JsonConvert.SerializeObject(_inventoryFarms.Values.ToArray());
            res[typeof (FarmSlotState).FullName] = JsonConvert.SerializeObject(_slotStates.Values.ToArray());
            res[typeof (OrderData).FullName] = JsonConvert.SerializeObject(_orderDatas.Values.ToArray());
            res[typeof (Package).FullName] = JsonConvert.SerializeObject(_packages.Values.ToArray());
            res[typeof (FleaMarketProduct).FullName] = JsonConvert.SerializeObject(_fleaMarketProducts.Values.ToArray());
            res[typeof (OfficeOrderData).FullName] = JsonConvert.SerializeObject(_officeOrderDatas.Values.ToArray());
            res[typeof (OfficePackage).FullName] = JsonConvert.SerializeObject(_officePackages.Values.ToArray());
            res[typeof (OfficeOrderSlotState).FullName] = JsonConvert.SerializeObject(_officeOrderSlotStates.Values.ToArray());
            res[typeof (OfficeRequest).FullName] = JsonConvert.SerializeObject(_officeRequests.Values.ToArray());
            res[typeof (Bet).FullName] = JsonConvert.SerializeObject(_bets.Values.ToArray());
            // _rateChanges is already a list, so it is serialized directly, in its current order.
            res[typeof (RateChange).FullName] = JsonConvert.SerializeObject(_rateChanges);
            res[typeof (ShopSlotState).FullName] = JsonConvert.SerializeObject(_shopSlotStates.Values.ToArray());
            return res;
        }

        /// <summary>
        /// Every record read from the data goes through the matching Save, which updates both the
        /// cache and Data. Existing cache entries are not cleared first; a record with the same id
        /// or slot replaces the old entry, while rate changes are appended. The migrations at the
        /// end run only if their flags are still unset after base.ApplyData.
        /// </summary>
        public override void ApplyData(Dictionary<string, string> data)
        {
            base.ApplyData(data);
            // Each counter is reset and then raised to the highest incoming id. For example,
            // incoming ids 2, 5, 4 leave _maxFarmId at 5.
            _maxFarmId = 0;
            foreach (var inventoryFarm in ReadData<InventoryFarm>(data))
            {
                if (inventoryFarm.Id > _maxFarmId)
                {
                    _maxFarmId = inventoryFarm.Id;
                }

                Save(inventoryFarm);
            }

            foreach (var slotState in ReadData<FarmSlotState>(data))
            {
                Save(slotState);
            }

            _maxOrderDataId = 0;
            foreach (var orderData in ReadData<OrderData>(data))
            {
                if (orderData.Id > _maxOrderDataId)
                {
                    _maxOrderDataId = orderData.Id;
                }

                Save(orderData);
            }

            _maxPackageId = 0;
            foreach (var package in ReadData<Package>(data))
            {
                if (package.Id > _maxPackageId)
                {
                    _maxPackageId = package.Id;
                }

                Save(package);
            }

            _maxFleaMarketProductId = 0;
            foreach (var product in ReadData<FleaMarketProduct>(data))
            {
                if (product.Id > _maxFleaMarketProductId)
                {
                    _maxFleaMarketProductId = product.Id;
                }

                Save(product);
            }

            _maxOfficeOrderDataId = 0;
            foreach (var officeOrderData in ReadData<OfficeOrderData>(data))
            {
                if (officeOrderData.Id > _maxOfficeOrderDataId)
                {
                    _maxOfficeOrderDataId = officeOrderData.Id;
                }

                Save(officeOrderData);
            }

            _maxOfficePackageId = 0;
            foreach (var officePackage in ReadData<OfficePackage>(data))
            {
                if (officePackage.Id > _maxOfficePackageId)
                {
                    _maxOfficePackageId = officePackage.Id;
                }

                Save(officePackage);
            }

            foreach (var state in ReadData<OfficeOrderSlotState>(data))
            {
                Save(state);
            }

            _maxOfficeRequestId = 0;
            foreach (var officeRequest in ReadData<OfficeRequest>(data))
            {
                if (officeRequest.Id > _maxOfficeRequestId)
                {
                    _maxOfficeRequestId = officeRequest.Id;
                }

                Save(officeRequest);
            }

            _maxBetId = 0;
            foreach (var bet in ReadData<Bet>(data))
            {
                if (bet.Id > _maxBetId)
                {
                    _maxBetId = bet.Id;
                }

                Save(bet);
            }

            foreach (var rateChange in ReadData<RateChange>(data))
            {
                Save(rateChange);
            }

            foreach (var state in ReadData<ShopSlotState>(data))
            {
                Save(state);
            }

            Process000400UpdateIfNeed();
            Process000403UpdateIfNeed();
            Process000500UpdateIfNeed();
        }

        /// <summary>
        /// Rebuilds the farm cache from Data. _maxFarmId is only raised here, to the largest stored
        /// id, and never lowered.
        /// </summary>
        private void LoadInventoryFarms()
        {
            _inventoryFarms.Clear();
            foreach (var inventoryFarm in Data.GetData<InventoryFarm>())
            {
                if (inventoryFarm.Id > _maxFarmId)
                {
                    _maxFarmId = inventoryFarm.Id;
                }

                // If two stored farms share an Id, the later one read replaces the earlier in the
                // cache.
                _inventoryFarms[inventoryFarm.Id] = inventoryFarm;
            }
        }

        /// <summary>
        /// An Id of 0 marks a new farm. Every value the method keeps is read through its getter
        /// while Id is still 0, then written back through its setter once the new Id is set. A
        /// value not on this list is not rewritten after the Id changes.
        /// </summary>
        public void Save(InventoryFarm farm)
        {
            if (farm.Id == 0)
            {
                var type = farm.GetFarmType();
                var workingMoneyLeft = farm.GetWorkingMoneyLeft();
                var currency = farm.GetCurrency();
                var price = farm.GetPrice();
                var startTime = farm.GetStartTime();
                var normalDuration = farm.IsNormalDuration();
                // With _maxFarmId at 7, the farm gets Id 8 and the counter becomes 8.
                _maxFarmId++;
                farm.Id = _maxFarmId;
                farm.SetFarmType(type);
                farm.SetWorkingMoneyLeft(workingMoneyLeft);
                farm.SetCurrency(currency);
                farm.SetPrice(price);
                farm.SetStartTime(startTime);
                farm.SetNormalDuration(normalDuration);
            }
            // For a nonzero Id this overwrites the cached entry, so the passed object becomes the
            // one GetFarm returns.
            _inventoryFarms[farm.Id] = farm;
            Data.Save(farm);
        }

        /// <summary>
        /// Returns a new list each call, so adding or removing items does not touch the cache,
        /// though the farm objects are shared.
        /// </summary>
        public List<InventoryFarm> GetFarms()
        {
            return _inventoryFarms.Values.ToList();
        }

        /// <summary>
        /// Returns null for any id not in the cache, including 0 for an unsaved farm.
        /// </summary>
        public InventoryFarm GetFarm(int id)
        {
            if (_inventoryFarms.ContainsKey(id))
            {
                return _inventoryFarms[id];
            }
            return null;
        }

        /// <summary>
        /// Data.Delete is called even when the id is not cached. The counter is not lowered, so a
        /// deleted id is not handed out again in this session.
        /// </summary>
        public void Delete(InventoryFarm inventoryFarm)
        {
            if (_inventoryFarms.ContainsKey(inventoryFarm.Id))
            {
                _inventoryFarms.Remove(inventoryFarm.Id);
            }
            Data.Delete(inventoryFarm);
        }

        /// <summary>
        /// Keyed by Slot; if two stored states share a slot, the last one read wins.
        /// </summary>
        private void LoadSlotStates()
        {
            _slotStates.Clear();
            foreach (var slotState in Data.GetData<FarmSlotState>())
            {
                _slotStates[slotState.Slot] = slotState;
            }
        }

        /// <summary>
        /// No id is assigned. The state simply replaces whatever the cache held for its Slot.
        /// </summary>
        public void Save(FarmSlotState slotState)
        {
            _slotStates[slotState.Slot] = slotState;
            Data.Save(slotState);
        }

        public List<FarmSlotState> GetSlotStates()
        {
            return _slotStates.Values.ToList();
        }

        /// <summary>
        /// A missing slot is not an error. An empty state with FarmId 0 and an empty hash is
        /// created and saved to Data, so this getter can write. Later calls return that same
        /// object.
        /// </summary>
        public FarmSlotState GetSlotState(int slot)
        {
            if (_slotStates.ContainsKey(slot))
            {
                return _slotStates[slot];
            }
            var state = new FarmSlotState
            {
                Slot = slot,
                FarmId = 0,
                FarmIdHash = string.Empty,
            };
            Save(state);
            return state;
        }

        /// <summary>
        /// Same pattern as LoadInventoryFarms, raising _maxOrderDataId to the largest stored id.
        /// </summary>
        private void LoadOrderData()
        {
            _orderDatas.Clear();
            foreach (var orderData in Data.GetData<OrderData>())
            {
                if (orderData.Id > _maxOrderDataId)
                {
                    _maxOrderDataId = orderData.Id;
                }

                _orderDatas[orderData.Id] = orderData;
            }
        }

        /// <summary>
        /// New orders (Id 0) get the next id, and their farm type and price are read before the Id
        /// change and written back after it.
        /// </summary>
        public void Save(OrderData orderData)
        {
            if (orderData.Id == 0)
            {
                var type = orderData.GetFarmType();
                var price = orderData.GetPrice();
                _maxOrderDataId++;
                orderData.Id = _maxOrderDataId;
                orderData.SetFarmType(type);
                orderData.SetPrice(price);
            }
            _orderDatas[orderData.Id] = orderData;
            Data.Save(orderData);
        }

        public List<OrderData> GetOrderDatas()
        {
            return _orderDatas.Values.ToList();
        }

        public OrderData GetOrderData(int id)
        {
            if (_orderDatas.ContainsKey(id))
            {
                return _orderDatas[id];
            }
            return null;
        }

        /// <summary>
        /// Data.Delete runs whether or not the order was cached.
        /// </summary>
        public void Delete(OrderData orderData)
        {
            if (_orderDatas.ContainsKey(orderData.Id))
            {
                _orderDatas.Remove(orderData.Id);
            }
            Data.Delete(orderData);
        }

        /// <summary>
        /// Fills the package cache and raises _maxPackageId to the largest stored id.
        /// </summary>
        private void LoadPackages()
        {
            _packages.Clear();
            foreach (var package in Data.GetData<Package>())
            {
                if (package.Id > _maxPackageId)
                {
                    _maxPackageId = package.Id;
                }

                _packages[package.Id] = package;
            }
        }

        /// <summary>
        /// New packages (Id 0) get the next id. Farm type, duration and start time are captured
        /// before the Id changes and set again after.
        /// </summary>
        public void Save(Package package)
        {
            if (package.Id == 0)
            {
                var type = package.GetFarmType();
                var duration = package.GetDuration();
                var startTime = package.GetStartTime();
                _maxPackageId++;
                package.Id = _maxPackageId;
                package.SetFarmType(type);
                package.SetDuration(duration);
                package.SetStartTime(startTime);
            }
            _packages[package.Id] = package;
            Data.Save(package);
        }

        public List<Package> GetPackages()
        {
            return _packages.Values.ToList();
        }

        public Package GetPackage(int id)
        {
            if (_packages.ContainsKey(id))
            {
                return _packages[id];
            }
            return null;
        }

        /// <summary>
        /// Removes the package from the cache if present, then always from Data.
        /// </summary>
        public void Delete(Package package)
        {
            if (_packages.ContainsKey(package.Id))
            {
                _packages.Remove(package.Id);
            }
            Data.Delete(package);
        }

        /// <summary>
        /// Fills the product cache and raises _maxFleaMarketProductId. Process000500UpdateIfNeed
        /// later relies on this cache being complete.
        /// </summary>
        private void LoadFleaMarketProducts()
        {
            _fleaMarketProducts.Clear();
            foreach (var product in Data.GetData<FleaMarketProduct>())
            {
                if (product.Id > _maxFleaMarketProductId)
                {
                    _maxFleaMarketProductId = product.Id;
                }

                _fleaMarketProducts[product.Id] = product;
            }
        }

        /// <summary>
        /// New products (Id 0) get the next id. All six values, including the linked farm id and
        /// the result price, are captured before the Id change and written back after.
        /// </summary>
        public void Save(FleaMarketProduct product)
        {
            if (product.Id == 0)
            {
                var farmId = product.GetFarmId();
                var duration = product.GetDuration();
                var startTime = product.GetStartTime();
                var price = product.GetPrice();
                var priceUpdateTime = product.GetPriceUpdateTime();
                var resultPrice = product.GetResultPrice();
                _maxFleaMarketProductId++;
                product.Id = _maxFleaMarketProductId;
                product.SetFarmId(farmId);
                product.SetDuration(duration);
                product.SetStartTime(startTime);
                product.SetPrice(price);
                product.SetPriceUpdateTime(priceUpdateTime);
                product.SetResultPrice(resultPrice);
            }
            _fleaMarketProducts[product.Id] = product;
            Data.Save(product);
        }

        public List<FleaMarketProduct> GetFleaMarketProducts()
        {
            return _fleaMarketProducts.Values.ToList();
        }

        public FleaMarketProduct GetFleaMarketProduct(int id)
        {
            if (_fleaMarketProducts.ContainsKey(id))
            {
                return _fleaMarketProducts[id];
            }
            return null;
        }

        /// <summary>
        /// Also used by the 000500 migration to drop products whose farm no longer exists.
        /// </summary>
        public void Delete(FleaMarketProduct product)
        {
            if (_fleaMarketProducts.ContainsKey(product.Id))
            {
                _fleaMarketProducts.Remove(product.Id);
            }
            Data.Delete(product);
        }

        /// <summary>
        /// Fills the office order cache and raises _maxOfficeOrderDataId to the largest stored id.
        /// </summary>
        private void LoadOfficeOrderData()
        {
            _officeOrderDatas.Clear();
            foreach (var officeOrderData in Data.GetData<OfficeOrderData>())
            {
                if (officeOrderData.Id > _maxOfficeOrderDataId)
                {
                    _maxOfficeOrderDataId = officeOrderData.Id;
                }

                _officeOrderDatas[officeOrderData.Id] = officeOrderData;
            }
        }

        /// <summary>
        /// New office orders (Id 0) get the next id. Farm type, price and count are re-applied
        /// after the Id is set.
        /// </summary>
        public void Save(OfficeOrderData officeOrderData)
        {
            if (officeOrderData.Id == 0)
            {
                var type = officeOrderData.GetFarmType();
                var price = officeOrderData.GetPrice();
                var count = officeOrderData.GetCount();
                _maxOfficeOrderDataId++;
                officeOrderData.Id = _maxOfficeOrderDataId;
                officeOrderData.SetFarmType(type);
                officeOrderData.SetPrice(price);
                officeOrderData.SetCount(count);
            }
            _officeOrderDatas[officeOrderData.Id] = officeOrderData;
            Data.Save(officeOrderData);
        }

        public List<OfficeOrderData> GetOfficeOrderDatas()
        {
            return _officeOrderDatas.Values.ToList();
        }

        public OfficeOrderData GetOfficeOrderData(int id)
        {
            if (_officeOrderDatas.ContainsKey(id))
            {
                return _officeOrderDatas[id];
            }
            return null;
        }

        public void Delete(OfficeOrderData officeOrderData)
        {
            if (_officeOrderDatas.ContainsKey(officeOrderData.Id))
            {
                _officeOrderDatas.Remove(officeOrderData.Id);
            }
            Data.Delete(officeOrderData);
        }

        /// <summary>
        /// Fills the office package cache and raises _maxOfficePackageId to the largest stored id.
        /// </summary>
        private void LoadOfficePackages()
        {
            _officePackages.Clear();
            foreach (var officePackage in Data.GetData<OfficePackage>())
            {
                if (officePackage.Id > _maxOfficePackageId)
                {
                    _maxOfficePackageId = officePackage.Id;
                }

                _officePackages[officePackage.Id] = officePackage;
            }
        }

        /// <summary>
        /// New office packages (Id 0) get the next id. Farm type, start time and count are
        /// re-applied after the Id is set.
        /// </summary>
        public void Save(OfficePackage officePackage)
        {
            if (officePackage.Id == 0)
            {
                var type = officePackage.GetFarmType();
                var startTime = officePackage.GetStartTime();
                var count = officePackage.GetCount();
                _maxOfficePackageId++;
                officePackage.Id = _maxOfficePackageId;
                officePackage.SetFarmType(type);
                officePackage.SetStartTime(startTime);
                officePackage.SetCount(count);
            }
            _officePackages[officePackage.Id] = officePackage;
            Data.Save(officePackage);
        }

        public List<OfficePackage> GetOfficePackages()
        {
            return _officePackages.Values.ToList();
        }

        public OfficePackage GetOfficePackage(int id)
        {
            if (_officePackages.ContainsKey(id))
            {
                return _officePackages[id];
            }
            return null;
        }

        public void Delete(OfficePackage officePackage)
        {
            if (_officePackages.ContainsKey(officePackage.Id))
            {
                _officePackages.Remove(officePackage.Id);
            }
            Data.Delete(officePackage);
        }

        /// <summary>
        /// After the stored states are read, every OfficeOrderSlot except None is given a state. A
        /// missing one is created with order and package ids of 0 and saved to Data.
        /// </summary>
        private void LoadOfficeOrderSlotStates()
        {
            _officeOrderSlotStates.Clear();
            foreach (var state in Data.GetData<OfficeOrderSlotState>())
            {
                _officeOrderSlotStates[state.Slot] = state;
            }
            // makes sure that all states exists
            var slots = Enum.GetValues(typeof (OfficeOrderSlot)).Cast<OfficeOrderSlot>().Where(slot => slot != OfficeOrderSlot.None);
            foreach (var slot in slots)
            {
                if (!_officeOrderSlotStates.ContainsKey(slot))
                {
                    var state = new OfficeOrderSlotState
                    {
                        Slot = slot,
                    };
                    state.SetOfficeOrderId(0);
                    state.SetOfficePackageId(0);
                    _officeOrderSlotStates[slot] = state;
                    Save(state);
                }
            }
        }

        /// <summary>
        /// Keyed by Slot, like the other slot saves; an existing state for the slot is replaced.
        /// </summary>
        public void Save(OfficeOrderSlotState officeOrderSlotState)
        {
            _officeOrderSlotStates[officeOrderSlotState.Slot] = officeOrderSlotState;
            Data.Save(officeOrderSlotState);
        }

        public List<OfficeOrderSlotState> GetOfficeOrderSlotStates()
        {
            return _officeOrderSlotStates.Values.ToList();
        }

        /// <summary>
        /// Unlike GetSlotState and GetShopSlotState, this getter does not create a state. It
        /// returns null for a slot with no entry, which after loading can only be None or a slot
        /// without a stored state.
        /// </summary>
        public OfficeOrderSlotState GetOfficeOrderSlotState(OfficeOrderSlot slot)
        {
            if (_officeOrderSlotStates.ContainsKey(slot))
            {
                return _officeOrderSlotStates[slot];
            }
            return null;
        }

        /// <summary>
        /// Fills the office request cache and raises _maxOfficeRequestId to the largest stored id.
        /// </summary>
        private void LoadOfficeRequests()
        {
            _officeRequests.Clear();
            foreach (var officeRequest in Data.GetData<OfficeRequest>())
            {
                if (officeRequest.Id > _maxOfficeRequestId)
                {
                    _maxOfficeRequestId = officeRequest.Id;
                }

                _officeRequests[officeRequest.Id] = officeRequest;
            }
        }

        /// <summary>
        /// New requests (Id 0) get the next id. Farm type, price and count are re-applied after the
        /// Id is set.
        /// </summary>
        public void Save(OfficeRequest request)
        {
            if (request.Id == 0)
            {
                var type = request.GetFarmType();
                var price = request.GetPrice();
                var count = request.GetCount();
                _maxOfficeRequestId++;
                request.Id = _maxOfficeRequestId;
                request.SetFarmType(type);
                request.SetPrice(price);
                request.SetCount(count);
            }
            _officeRequests[request.Id] = request;
            Data.Save(request);
        }

        public List<OfficeRequest> GetOfficeRequests()
        {
            return _officeRequests.Values.ToList();
        }

        public OfficeRequest GetOfficeRequest(int id)
        {
            if (_officeRequests.ContainsKey(id))
            {
                return _officeRequests[id];
            }
            return null;
        }

        public void Delete(OfficeRequest officeRequest)
        {
            if (_officeRequests.ContainsKey(officeRequest.Id))
            {
                _officeRequests.Remove(officeRequest.Id);
            }
            Data.Delete(officeRequest);
        }

        /// <summary>
        /// Fills the bet cache and raises _maxBetId to the largest stored id.
        /// </summary>
        private void LoadBets()
        {
            _bets.Clear();
            foreach (var bet in Data.GetData<Bet>())
            {
                if (bet.Id > _maxBetId)
                {
                    _maxBetId = bet.Id;
                }

                _bets[bet.Id] = bet;
            }
        }

        /// <summary>
        /// New bets (Id 0) get the next id. Bet value, start time, start rate, exact forecast and
        /// result are captured before the Id change and set again after.
        /// </summary>
        public void Save(Bet bet)
        {
            if (bet.Id == 0)
            {
                var betValue = bet.GetBetValue();
                var startTime = bet.GetStartTime();
                var startRate = bet.GetStartRate();
                var exactForecast = bet.GetExactForecast();
                var result = bet.GetResult();
                _maxBetId++;
                bet.Id = _maxBetId;
                bet.SetBetValue(betValue);
                bet.SetStartTime(startTime);
                bet.SetStartRate(startRate);
                bet.SetExactForecast(exactForecast);
                bet.SetResult(result);
            }
            _bets[bet.Id] = bet;
            Data.Save(bet);
        }

        public List<Bet> GetBets()
        {
            return _bets.Values.ToList();
        }

        public Bet GetBet(int id)
        {
            if (_bets.ContainsKey(id))
            {
                return _bets[id];
            }
            return null;
        }

        public void Delete(Bet bet)
        {
            if (_bets.ContainsKey(bet.Id))
            {
                _bets.Remove(bet.Id);
            }
            Data.Delete(bet);
        }

        /// <summary>
        /// Keeps only the ten latest changes per cryptocurrency, both in Data and in memory.
        /// Currencies not in CurrencyItem.Cryptocurrencies are kept in full. For example, 13
        /// changes for one currency sorted t1..t13 keep t4..t13, with t4 as the cutoff, and t1..t3
        /// are dropped.
        /// </summary>
        private void LoadRateChanges()
        {
            _rateChanges.Clear();
            // try to trim data
            var changes = Data.GetData<RateChange>().ToList();
            // Sorts by Time, oldest first, so the last ten of each currency's list are its newest.
            // List.Sort gives no fixed order among equal times.
            changes.Sort((rc1, rc2) => rc1.Time > rc2.Time ? 1 : (rc1.Time == rc2.Time ? 0 : -1));
            foreach (var currency in CurrencyItem.Cryptocurrencies)
            {
                var cryptocurrencyChanges = changes.Where(c => c.Currency == currency).ToList();
                if (cryptocurrencyChanges.Count > 10)
                {
                    cryptocurrencyChanges = cryptocurrencyChanges.GetRange(cryptocurrencyChanges.Count - 10, 10);
                    // After GetRange, index 0 is the oldest of the kept ten. Its Time is the
                    // cutoff for removal.
                    var oldestKeptChange = cryptocurrencyChanges[0];
                    // Removal in Data is left to DeleteAll, given the oldest kept change, the
                    // false flag and a filter on this currency. The next line removes the same
                    // currency's older changes from the in-memory list.
                    Data.DeleteAll(oldestKeptChange, false, new List<Library.Collections.Tuple<string, object>>
                    {
                        new Library.Collections.Tuple<string, object>("Currency", currency)
                    });
                    // The test is strict, so a change whose Time equals the cutoff stays in memory
                    // even when it fell outside the kept ten.
                    changes.RemoveAll(change => change.Currency == currency && change.Time < oldestKeptChange.Time);
                }
            }

            // After loading, the list is ordered by Time, oldest first, across all currencies.
            _rateChanges.AddRange(changes);
        }

        /// <summary>
        /// Returns a copy so callers cannot change the cached list.
        /// </summary>
        public List<RateChange> GetRateChanges()
        {
            return new List<RateChange>(_rateChanges);
        }

        /// <summary>
        /// Appends without sorting. The list stays in time order only if changes are saved in time
        /// order.
        /// </summary>
        public void Save(RateChange rateChange)
        {
            _rateChanges.Add(rateChange);
            Data.Save(rateChange);
        }

        /// <summary>
        /// Keyed by ShopSlot; if two stored states share a slot, the last one read wins.
        /// </summary>
        private void LoadShopSlotStates()
        {
            _shopSlotStates.Clear();
            foreach (var slotState in Data.GetData<ShopSlotState>())
            {
                _shopSlotStates[slotState.Slot] = slotState;
            }
        }

        public void Save(ShopSlotState slotState)
        {
            _shopSlotStates[slotState.Slot] = slotState;
            Data.Save(slotState);
        }

        public List<ShopSlotState> GetShopSlotStates()
        {
            return _shopSlotStates.Values.ToList();
        }

        /// <summary>
        /// Like GetSlotState, a missing slot gets a new state with FarmType.None, which is saved to
        /// Data before it is returned.
        /// </summary>
        public ShopSlotState GetShopSlotState(ShopSlot slot)
        {
            if (_shopSlotStates.ContainsKey(slot))
            {
                return _shopSlotStates[slot];
            }
            var state = new ShopSlotState
            {
                Slot = slot,
                FarmType = FarmType.None,
            };
            Save(state);
            return state;
        }

        /// <summary>
        /// One-time farm migration. Each farm's start time is reset to the current game timer, and
        /// its remaining working money is rescaled by WorkingMoney over WorkingTime for its farm
        /// type.
        /// </summary>
        private void Process000400UpdateIfNeed()
        {
            var processed = GetLong(Update000400Processed);
            if (processed > 0)
                return;

            // Enumerates a snapshot, because Save writes back into _inventoryFarms.
            var farms = new List<InventoryFarm>(_inventoryFarms.Values);
            foreach (var farm in farms)
            {
                farm.SetStartTime(BitcoinStaticContainer.FarmTimeKeeper.GetGameTimer());
                var item = FarmTypeItem.Items[farm.FarmType];
                // Computed in double and truncated to long. For example, WorkingMoney 1000,
                // WorkingTime 3600 and an old value of 1800 give 1000*1800/3600 = 500.
                farm.SetWorkingMoneyLeft((long) ((double) item.WorkingMoney.Value*farm.GetWorkingMoneyLeft()/item.WorkingTime.Value));
                // Every electricity counter's update time is reset to 0. This runs once per farm,
                // and not at all when there are no farms.
                foreach (var counterType in Enum.GetValues(typeof (ElectricityUtils.CounterType)).Cast<ElectricityUtils.CounterType>())
                {
                    ElectricityUtils.SetUpdateTime(counterType, 0);
                }
                Save(farm);
            }

            // The flag is set only after every farm is saved. If an exception occurs partway, the
            // flag stays unset and the whole migration runs again next time, including on farms
            // already changed.
            SetLong(Update000400Processed, 1);
        }

        /// <summary>
        /// One-time migration that marks every cached farm as having normal duration and saves it.
        /// </summary>
        private void Process000403UpdateIfNeed()
        {
            var processed = GetLong(Update000403Processed);
            if (processed > 0)
                return;

            var farms = new List<InventoryFarm>(_inventoryFarms.Values);
            foreach (var farm in farms)
            {
                farm.SetNormalDuration(true);
                Save(farm);
            }

            SetLong(Update000403Processed, 1);
        }

        /// <summary>
        /// One-time flea-market migration. A product whose farm exists gets a result price of at
        /// least FleaMarketUtils.GetResultPrice for that farm type; a product whose farm is missing
        /// is deleted.
        /// </summary>
        private void Process000500UpdateIfNeed()
        {
            var processed = GetLong(Update000500Processed);
            if (processed > 0)
                return;

            // A snapshot is needed because Delete removes entries from _fleaMarketProducts during
            // the loop.
            var products = new List<FleaMarketProduct>(_fleaMarketProducts.Values);
            foreach (var product in products)
            {
                var farm = GetFarm(product.FarmId);
                if (farm != null)
                {
                    // Takes the larger of the two values. For example, a computed price of 300 and
                    // a product Price of 450 give 450.
                    product.SetResultPrice(Math.Max(FleaMarketUtils.GetResultPrice(farm.FarmType), product.Price));
                    Save(product);
                }
                else
                {
                    Delete(product);
                }
            }

            SetLong(Update000500Processed, 1);
        }

        #endregion
    }
}
