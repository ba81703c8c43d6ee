/*
 * Registers two scene builders with EngineHost and creates their objects in code. Start builds one
 * "Game" object carrying the persistent components and a BitcoinDialogContainer, whose prefab
 * fields are filled from the DialogPrefabs table. Home builds a farm scene with slots 1 to 9.
 * Every object is made through New, Prefab or DialogPrefab. Each of these calls Fill so serialized
 * children exist before a setup callback writes private fields by name through
 * EngineHost.SetField. Those name strings have to match the target components' field names.
 */
using System;
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Bookmaker;
using Branovia.BitcoinDealer.App.Computer;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Exchange;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Office;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.App.Stores;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.App.Tutorial;
using Branovia.BitcoinDealer.App.View;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Example
{
    /// <summary>
    /// The host's part of the scenes: builds their objects through the engine stand-in's host API as the
    /// game's scene files would hold them. "Start" holds the persistent container object, "Home" the
    /// player's room with its nine farm slots.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// The same string as BitcoinCommonScene's scene name for the home location.
        /// </summary>
        public const string Start = "Start";
        public const string Home = "Home";

        /// <summary>
        /// BitcoinDialogContainer's prefab fields and the dialog each one carries.
        /// </summary>
        private static readonly (string Field, Type Dialog)[] DialogPrefabs =
        {
            ("_inventoryDialogPrefab", typeof(InventoryDialog)),
            ("_selectInventoryDialogPrefab", typeof(SelectInventoryDialog)),
            ("_shopConfirmDialogPrefab", typeof(ShopConfirmDialog)),
            ("_statsDialogPrefab", typeof(StatsDialog)),
            ("_pcExchangeDialog", typeof(PcExchangeDialog)),
            ("_pcExchangeCountDialog", typeof(PcExchangeCountDialog)),
            ("_pcPurseDialog", typeof(PcPurseDialog)),
            ("_postPackagesListDialog", typeof(PackagesListDialog)),
            ("_postPackageContentDialog", typeof(PackageContentDialog)),
            ("_pcPostOrdersDialog", typeof(PcPostOrdersListDialog)),
            ("_pcFleaMarketDialog", typeof(PcFleaMarketDialog)),
            ("_pcFleaMarketConfirmDialog", typeof(PcFleaMarketConfirmDialog)),
            ("_pcBankWithdrawDialog", typeof(PcBankDialog)),
            ("_exchangeCountDialog", typeof(ExchangeCountDialog)),
            ("_menuDialog", typeof(GameMenuDialog)),
            ("_electricityDialog", typeof(ElectricityDialog)),
            ("_premShopDialogDialog", typeof(PremPurchasesDialog)),
            ("_shopListDialog", typeof(ShopListDialog)),
            ("_premPurchaseCompletedDialog", typeof(PremPurchaseCompletedDialog)),
            ("_exchangeBankDialog", typeof(PcExchangeDialog)),
            ("_rateDialog", typeof(ThreeButtonDialog)),
            ("_officeOrdersDialog", typeof(OfficeOrdersListDialog)),
            ("_officeRequestsDialog", typeof(OfficeRequestListDialog)),
            ("_officeInventoryDialog", typeof(OfficeInventoryDialog)),
            ("_betDialog", typeof(BetDialog)),
            ("_betListDialog", typeof(BetListDialog)),
        };

        /// <summary>
        /// Bet durations of the bet dialog's buttons: minutes, then hours.
        /// </summary>
        private static readonly (long Minutes, long Hours)[] BetDurations = { (5, 0), (10, 0), (30, 0), (0, 1), (0, 6), (0, 24) };

        /// <summary>
        /// Must run before EngineHost.LoadScene is given either name, as Program does; the builders
        /// run later, when their scene loads.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterScene(Start, BuildStart);
            // The lambda fixes the location to Home and the slot range to 1..9 inclusive, which
            // gives nine FarmView objects.
            EngineHost.RegisterScene(Home, () => BuildFarmScene(Location.Home, 1, 9));
        }

        /// <summary>
        /// The persistent container object: saved data, the game's services, sound, the billing and
        /// ads stand-ins, and the dialog container with its prefabs.
        /// </summary>
        private static void BuildStart()
        {
            // All these components share one GameObject, so a FindObjectOfType lookup for any of
            // them, such as BitcoinCommonScene's lookup of BitcoinDialogContainer, lands on this
            // object.
            var game = new GameObject("Game");
            game.AddComponent<SimpleSQLManager>();
            game.AddComponent<BitcoinStaticContainer>();
            game.AddComponent<SoundPlayer>();
            game.AddComponent<PremPurchaseHelper>();
            game.AddComponent<AdsHelper>();
            // The container is set up after the other components. Each table entry gets its own
            // freshly built prefab, so the two fields that carry PcExchangeDialog receive two
            // separate prefabs.
            var dialogs = game.AddComponent<BitcoinDialogContainer>();
            foreach (var (field, dialog) in DialogPrefabs)
            {
                EngineHost.SetField(dialogs, field, DialogPrefab(dialog));
            }
            // The toast and the three-button dialog are set outside the table; the toast prefab is
            // a bare LocalizedText.
            EngineHost.SetField(dialogs, "_toastPrefab", Prefab<LocalizedText>());
            EngineHost.SetField(dialogs, "_threeButtonDialogPrefab", Prefab<ThreeButtonDialog>());
        }

        /// <summary>
        /// A scene of farm slots: its location, the farm views of the given slots, the sprites and
        /// farm samples, the farmed counts, the electricity counter, the stats button and the tutorial.
        /// </summary>
        public static void BuildFarmScene(Location location, int firstSlot, int lastSlot)
        {
            // _location is written after Fill through the setup callback. BitcoinCommonScene.Start
            // reads it to choose the electricity counter.
            New<BitcoinCommonScene>("Scene", scene => EngineHost.SetField(scene, "_location", location));
            New<FarmViewsController>("FarmViews");
            // The range is inclusive and each slot keeps its own number, e.g. 1..9 yields
            // FarmView1 to FarmView9 with _baseSlot 1 to 9. If firstSlot is greater than lastSlot,
            // no views are made.
            for (int slot = firstSlot; slot <= lastSlot; slot++)
            {
                // A for loop has one shared variable, so this copy gives each lambda a value of
                // its own.
                int baseSlot = slot;
                New<FarmView>("FarmView" + slot, view => EngineHost.SetField(view, "_baseSlot", baseSlot));
            }
            AddSpriteContainers();
            foreach (var currency in CurrencyItem.Cryptocurrencies)
            {
                // One object per cryptocurrency, e.g. "FarmedBitcoin", with a LocalizedText and a
                // FarmedCurrencyCountView on the same object. It is built directly rather than
                // through New, so Fill does not run on it.
                var count = new GameObject("Farmed" + currency).AddComponent<LocalizedText>();
                count.gameObject.AddComponent<FarmedCurrencyCountView>();
                EngineHost.SetField(count.GetComponent<FarmedCurrencyCountView>(), "_currency", currency);
            }
            // This is the same split as BitcoinCommonScene.Start: Home and Comp count as home, and
            // every other location counts as storage.
            bool home = location == Location.Home || location == Location.Comp;
            New<ElectricityCounterView>("ElectricityCounter", counter =>
            {
                counter.gameObject.AddComponent<Image>();
                EngineHost.SetField(counter, "_counterType", home ? ElectricityUtils.CounterType.Home : ElectricityUtils.CounterType.Storage);
            });
            New<StatsButton>("StatsButton", button => EngineHost.SetField(button, "_type", home ? StatsDialog.Type.Home : StatsDialog.Type.Storage));
            // The anchor and the task controller are both keyed by Task.ApplyFarm.
            New<TaskAnchor>("ApplyFarmAnchor", anchor => EngineHost.SetField(anchor, "_task", Task.ApplyFarm));
            AddTaskController(Task.ApplyFarm);
        }

        /// <summary>
        /// Farm samples, farm sprites and currency sprites, one entry per enum value (blank art).
        /// </summary>
        public static void AddSpriteContainers()
        {
            // The enum counts size every array, so an entry exists for each cast enum value.
            // Currency has eight values including None at 0, so the currency arrays cover indices
            // 0 to 7.
            int farmTypes = Enum.GetValues(typeof(FarmType)).Length;
            int currencies = Enum.GetValues(typeof(Currency)).Length;
            // The sample prefabs are named FarmSample0, FarmSample1 and so on, in FarmType order.
            New<FarmSamplesContainer>("FarmSamples", samples => EngineHost.SetField(samples, "_farmSamples",
                Enumerable.Range(0, farmTypes).Select(i => EngineHost.CreatePrefab("FarmSample" + i)).ToArray()));
            New<FarmSpritesContainer>("FarmSprites", sprites =>
            {
                // Sprites loads the path plus an index, e.g. "Farms/top_0" for the first farm
                // type.
                EngineHost.SetField(sprites, "_topFarmSprites", Sprites("Farms/top_", farmTypes));
                EngineHost.SetField(sprites, "_botFarmSprites", Sprites("Farms/bot_", farmTypes));
            });
            New<CurrencySpritesContainer>("CurrencySprites", sprites =>
            {
                EngineHost.SetField(sprites, "_bigSprites", Sprites("Currencies/big_", currencies));
                EngineHost.SetField(sprites, "_smallSprites", Sprites("Currencies/small_", currencies));
            });
        }

        /// <summary>
        /// The tutorial's controller with a click view for each of the given tasks.
        /// </summary>
        public static TaskController AddTaskController(params Task[] tasks)
        {
            // ToArray runs the Select once here. Without it, every enumeration of items would
            // create new ClickTaskView objects.
            var items = tasks.Select(task =>
            {
                var item = new TaskItem();
                EngineHost.SetField(item, "_task", task);
                // Each view object is named after its task, e.g. "TaskViewApplyFarm".
                EngineHost.SetField(item, "_view", New<ClickTaskView>("TaskView" + task));
                return item;
            }).ToArray();
            // With no tasks, the controller still gets built, with an empty _taskItems array.
            return New<TaskController>("Tasks", controller => EngineHost.SetField(controller, "_taskItems", items));
        }

        /// <summary>
        /// A scene object holding T, its serialized children filled in.
        /// </summary>
        public static T New<T>(string name, Action<T> setup = null) where T : Component
        {
            // The order is create, then Fill, then setup, so setup can reach filled children;
            // Prefab<StatsView>'s callback relies on this to find its ListView.
            var component = new GameObject(name).AddComponent<T>();
            Fill(component);
            setup?.Invoke(component);
            return component;
        }

        /// <summary>
        /// A prefab asset holding T, its serialized children filled in.
        /// </summary>
        public static GameObject Prefab<T>(Action<T> setup = null) where T : Component
        {
            // The prefab is named after T. Callers receive the GameObject rather than the
            // component.
            var component = EngineHost.CreatePrefab(typeof(T).Name).AddComponent<T>();
            Fill(component);
            setup?.Invoke(component);
            return component.gameObject;
        }

        /// <summary>
        /// Builds a prefab from a runtime Type, then fills it. Dialogs that show lists get their
        /// item prefab, and BetDialog gets six duration buttons. Any other dialog keeps only what
        /// Fill made.
        /// </summary>
        private static GameObject DialogPrefab(Type type)
        {
            var dialog = EngineHost.CreatePrefab(type.Name).AddComponent(type);
            Fill(dialog);
            // GetComponentInChildren also searches the dialog's own object. Branches that set no
            // items leave this value unused.
            var list = dialog.GetComponentInChildren<ListView>();
            if (dialog is StatsDialog)
            {
                // The lists nest: each StatsView item has its own ListView, whose items are
                // StatsCurrencyLineView. The inner SetItems runs in the setup, after the StatsView
                // prefab is filled.
                SetItems(list, Prefab<StatsView>(view => SetItems(view.GetComponentInChildren<ListView>(),
                    Prefab<StatsCurrencyLineView>())));
            }
            else if (dialog is BetListDialog)
            {
                SetItems(list, Prefab<BetListView>());
            }
            else if (dialog is PremPurchasesDialog)
            {
                // Each item is a LocalizedText with a "BuyButton" child, and Child gives that
                // button an Image.
                SetItems(list, Prefab<LocalizedText>(name => Child<Button>(name, "BuyButton")));
            }
            else if (dialog is ShopListDialog)
            {
                SetItems(list, Prefab<ShopFarmView>());
            }
            else if (dialog is InventoryDialog || dialog is SelectInventoryDialog)
            {
                // Both inventory dialogs use InventoryFarmView items, each dialog getting its own
                // prefab.
                SetItems(list, Prefab<InventoryFarmView>());
            }
            else if (dialog is BetDialog)
            {
                // Six buttons, with names such as "Duration5m0h" and "Duration0m24h".
                foreach (var (minutes, hours) in BetDurations)
                {
                    // These buttons are made after Fill has run, so Fill's Image pass misses them.
                    // Child adds an Image only when the new object carries a Button.
                    var button = Child<BetDurationButton>(dialog, "Duration" + minutes + "m" + hours + "h");
                    Child<LocalizedText>(button, "Label");
                    EngineHost.SetField(button, "_minutes", minutes);
                    EngineHost.SetField(button, "_hours", hours);
                }
            }
            return dialog.gameObject;
        }

        private static void SetItems(ListView list, GameObject itemPrefab)
        {
            EngineHost.SetField(list, "_itemPrefab", itemPrefab);
        }

        /// <summary>
        /// Fills the serialized children; buttons get their image (as an editor-made UI button has) and
        /// keyboards their ten digit keys.
        /// </summary>
        private static void Fill(Component component)
        {
            // Children are created first, so the keyboard and button loops below also find the
            // ones FillChildren adds.
            EngineHost.FillChildren(component);
            // Each Keyboard gets ten children, Key0 to Key9, and the array index equals the digit.
            foreach (var keyboard in component.GetComponentsInChildren<Keyboard>())
            {
                EngineHost.SetField(keyboard, "_digitButtons",
                    Enumerable.Range(0, 10).Select(digit => Child<Button>(keyboard, "Key" + digit)).ToArray());
            }
            foreach (var button in component.GetComponentsInChildren<Button>())
            {
                // The null check avoids a second Image on buttons that already have one, such as
                // the digit keys Child made.
                if (button.GetComponent<Image>() == null)
                {
                    button.gameObject.AddComponent<Image>();
                }
            }
        }

        private static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name);
            // Passing false keeps the new object's local transform values relative to the parent
            // instead of preserving its world placement.
            child.transform.SetParent(parent.transform, false);
            var component = child.AddComponent<T>();
            // This is checked after T is added, so it catches T being a Button as well as T
            // bringing a Button with it.
            if (child.GetComponent<Button>() != null)
            {
                child.AddComponent<Image>();
            }
            return component;
        }

        private static Sprite[] Sprites(string path, int count)
        {
            // Paths are prefix plus index, e.g. "Currencies/big_0". Resources.Load returns null
            // where no sprite exists.
            return Enumerable.Range(0, count).Select(i => Resources.Load<Sprite>(path + i)).ToArray();
        }
    }
}
