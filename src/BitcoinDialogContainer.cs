/*
 * Builds each game dialog from a prefab reference set in the Unity Inspector and hands it to the
 * base DialogsContainer for display. Every Show method follows the same path: instantiate the
 * prefab, fetch the dialog component from the new object, pass in the caller's data and handlers,
 * call ShowDialog, and return the component so the caller can keep configuring or listening to it.
 * The prefab fields are the only state, and they are only read, so each call produces a new,
 * independent dialog. Configuration always comes before ShowDialog, so the dialog is complete by
 * the time the base container receives it.
 */
using Branovia.BitcoinDealer.App.Computer;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Office;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.Library.Dialogs;
using System.Collections.Generic;
using UnityEngine;
using Branovia.BitcoinDealer.App.Exchange;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.View;
using Branovia.BitcoinDealer.App.Bookmaker;

namespace Branovia.BitcoinDealer.App
{
    /// <summary>
    /// Adds no state beyond the serialized prefabs. Display itself is delegated to the inherited
    /// ShowDialog.
    /// </summary>
    public class BitcoinDialogContainer : DialogsContainer
    {
        /// <summary>
        /// Prefab references are filled in through the Inspector, and each one is read by exactly
        /// one Show method below. A prefab must carry the component type its method asks
        /// GetComponent for. Otherwise the lookup yields null, and the method throws at its first
        /// setup call or returns null.
        /// </summary>
        [SerializeField]
        private GameObject _inventoryDialogPrefab;
        [SerializeField]
        private GameObject _selectInventoryDialogPrefab;
        [SerializeField]
        private GameObject _shopConfirmDialogPrefab;
        [SerializeField]
        private GameObject _statsDialogPrefab;
        /// <summary>
        /// ShowPcExchangeDialog is the only reader of this field. ShowExchangeBankDialog reads
        /// _exchangeBankDialog instead, yet looks up the same PcExchangeDialog component.
        /// </summary>
        [SerializeField]
        private GameObject _pcExchangeDialog;
        [SerializeField]
        private GameObject _pcExchangeCountDialog;
        [SerializeField]
        private GameObject _pcPurseDialog;
        [SerializeField]
        private GameObject _postPackagesListDialog;
        [SerializeField]
        private GameObject _postPackageContentDialog;
        [SerializeField]
        private GameObject _pcPostOrdersDialog;
        [SerializeField]
        private GameObject _pcFleaMarketDialog;
        [SerializeField]
        private GameObject _pcFleaMarketConfirmDialog;
        /// <summary>
        /// Read by ShowPcBankDialog, so this prefab must carry a PcBankDialog component.
        /// </summary>
        [SerializeField]
        private GameObject _pcBankWithdrawDialog;
        [SerializeField]
        private GameObject _exchangeCountDialog;
        [SerializeField]
        private GameObject _menuDialog;
        [SerializeField]
        private GameObject _electricityDialog;
        /// <summary>
        /// Read by ShowPremPurchaseDialog, so this prefab needs a PremPurchasesDialog component.
        /// </summary>
        [SerializeField]
        private GameObject _premShopDialogDialog;
        [SerializeField]
        private GameObject _shopListDialog;
        [SerializeField]
        private GameObject _premPurchaseCompletedDialog;
        [SerializeField]
        private GameObject _exchangeBankDialog;
        /// <summary>
        /// This prefab must carry a ThreeButtonDialog, which ShowRateDialog fills with fixed title
        /// and message strings.
        /// </summary>
        [SerializeField]
        private GameObject _rateDialog;
        [SerializeField]
        private GameObject _officeOrdersDialog;
        [SerializeField]
        private GameObject _officeRequestsDialog;
        [SerializeField]
        private GameObject _officeInventoryDialog;
        [SerializeField]
        private GameObject _betDialog;
        [SerializeField]
        private GameObject _betListDialog;

        /// <summary>
        /// onPremBuyClicked is optional and passed to Setup unchanged, including when it is null.
        /// </summary>
        public InventoryDialog ShowInventoryDialog(InventoryDialog.ICallback callback, InventoryDialog.PremBuyClickedHandler onPremBuyClicked = null)
        {
            GameObject dialogGameObject = Instantiate(_inventoryDialogPrefab);
            InventoryDialog dialog = dialogGameObject.GetComponent<InventoryDialog>();
            dialog.Setup(callback, onPremBuyClicked);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Both lists and the callback go to Setup as given. dialogHiddenHandler defaults to null
        /// and is passed to AddHiddenHandler even then, after Setup and before ShowDialog.
        /// </summary>
        public SelectInventoryDialog ShowInventorySelectDialog(List<InventoryFarm> farms,
            List<InventoryFarm> selectedFarms, SelectInventoryDialog.ICallback callback, Library.Dialogs.Dialog.DialogHiddenHandler dialogHiddenHandler = null)
        {
            GameObject dialogGameObject = Instantiate(_selectInventoryDialogPrefab);
            SelectInventoryDialog dialog = dialogGameObject.GetComponent<SelectInventoryDialog>();
            dialog.Setup(farms, selectedFarms, callback);
            dialog.AddHiddenHandler(dialogHiddenHandler);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Both purchase handlers are required here, unlike in ShowInventoryDialog, where the
        /// premium one is optional.
        /// </summary>
        public ShopConfirmDialog ShowShopConfirmDialog(FarmShopItem farmShopItem, ShopConfirmDialog.BuyClickedHandler onBuyClicked, ShopConfirmDialog.PremBuyClickedHandler onPremBuyClicked)
        {
            GameObject dialogGameObject = Instantiate(_shopConfirmDialogPrefab);
            ShopConfirmDialog dialog = dialogGameObject.GetComponent<ShopConfirmDialog>();
            dialog.Setup(farmShopItem, onBuyClicked, onPremBuyClicked);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public StatsDialog ShowStatsDialog(StatsDialog.Type type, StatsDialog.ICallback callback, Library.Dialogs.Dialog.DialogHiddenHandler onHidden = null)
        {
            GameObject dialogGameObject = Instantiate(_statsDialogPrefab);
            StatsDialog dialog = dialogGameObject.GetComponent<StatsDialog>();
            // The callback and hidden handler are attached before Setup(type), so anything Setup
            // triggers can already reach them.
            dialog.SetCallback(callback);
            dialog.AddHiddenHandler(onHidden);
            dialog.Setup(type);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Nothing is passed in, so whatever this dialog shows comes from the prefab or the
        /// dialog's own code.
        /// </summary>
        public PcExchangeDialog ShowPcExchangeDialog()
        {
            GameObject dialogGameObject = Instantiate(_pcExchangeDialog);
            PcExchangeDialog dialog = dialogGameObject.GetComponent<PcExchangeDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Takes one rate plus a Type, whereas ShowExchangeCountDialog takes separate buy and sell
        /// rates. The apply handler type is declared on ChooseCountDialog, not on
        /// PcExchangeCountDialog.
        /// </summary>
        public PcExchangeCountDialog ShowPcExchangeCountDialog(Currency currency, PcExchangeCountDialog.Type type, long rate, ChooseCountDialog.ApplyHandler applyHandler)
        {
            GameObject dialogGameObject = Instantiate(_pcExchangeCountDialog);
            PcExchangeCountDialog dialog = dialogGameObject.GetComponent<PcExchangeCountDialog>();
            // The exchange data is set before the apply handler, and both are set before display.
            dialog.SetupExchangeDialog(currency, type, rate);
            dialog.SetApplyHandler(applyHandler);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Uses its own prefab but returns the same PcExchangeDialog type as ShowPcExchangeDialog,
        /// so callers can treat both dialogs alike.
        /// </summary>
        public PcExchangeDialog ShowExchangeBankDialog()
        {
            GameObject dialogGameObject = Instantiate(_exchangeBankDialog);
            PcExchangeDialog dialog = dialogGameObject.GetComponent<PcExchangeDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public PcPurseDialog ShowPcPurseDialog()
        {
            GameObject dialogGameObject = Instantiate(_pcPurseDialog);
            PcPurseDialog dialog = dialogGameObject.GetComponent<PcPurseDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public PackagesListDialog ShowPackagesListDialog()
        {
            GameObject dialogGameObject = Instantiate(_postPackagesListDialog);
            PackagesListDialog dialog = dialogGameObject.GetComponent<PackagesListDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// content is handed to Setup untouched.
        /// </summary>
        public PackageContentDialog ShowPackageContentDialog(PackageContent content)
        {
            GameObject dialogGameObject = Instantiate(_postPackageContentDialog);
            PackageContentDialog dialog = dialogGameObject.GetComponent<PackageContentDialog>();
            dialog.Setup(content);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public PcPostOrdersListDialog ShowPcPostOrdersListDialog()
        {
            GameObject dialogGameObject = Instantiate(_pcPostOrdersDialog);
            PcPostOrdersListDialog dialog = dialogGameObject.GetComponent<PcPostOrdersListDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public PcFleaMarketDialog ShowPcFleaMarketDialog()
        {
            GameObject dialogGameObject = Instantiate(_pcFleaMarketDialog);
            PcFleaMarketDialog dialog = dialogGameObject.GetComponent<PcFleaMarketDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Takes the sprite container alongside the farm, and onYesClicked is the only handler it
        /// accepts.
        /// </summary>
        public PcFleaMarketConfirmDialog ShowPcFleaMarketConfirmDialog(FarmSpritesContainer spritesContainer, InventoryFarm farm,
            PcFleaMarketConfirmDialog.YesClickHandler onYesClicked)
        {
            GameObject dialogGameObject = Instantiate(_pcFleaMarketConfirmDialog);
            PcFleaMarketConfirmDialog dialog = dialogGameObject.GetComponent<PcFleaMarketConfirmDialog>();
            dialog.Setup(spritesContainer, farm, onYesClicked);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public PcBankDialog ShowPcBankDialog()
        {
            GameObject dialogGameObject = Instantiate(_pcBankWithdrawDialog);
            PcBankDialog dialog = dialogGameObject.GetComponent<PcBankDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// The buy and sell rates go straight to SetupExchangeDialog with no checks, and onApply is
        /// attached afterwards.
        /// </summary>
        public ExchangeCountDialog ShowExchangeCountDialog(Currency currency, long buyRate, long sellRate, ExchangeCountDialog.ApplyHandler onApply)
        {
            GameObject dialogGameObject = Instantiate(_exchangeCountDialog);
            ExchangeCountDialog dialog = dialogGameObject.GetComponent<ExchangeCountDialog>();
            dialog.SetupExchangeDialog(currency, buyRate, sellRate);
            dialog.SetApplyHandler(onApply);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public GameMenuDialog ShowMenuDialog()
        {
            GameObject dialogGameObject = Instantiate(_menuDialog);
            GameMenuDialog dialog = dialogGameObject.GetComponent<GameMenuDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// forced is passed to Setup unchanged, so its effect is decided inside ElectricityDialog.
        /// </summary>
        public ElectricityDialog ShowElectricityDialog(ElectricityUtils.CounterType counterType, bool forced)
        {
            GameObject dialogGameObject = Instantiate(_electricityDialog);
            ElectricityDialog dialog = dialogGameObject.GetComponent<ElectricityDialog>();
            dialog.Setup(counterType, forced);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public PremPurchasesDialog ShowPremPurchaseDialog()
        {
            GameObject dialogGameObject = Instantiate(_premShopDialogDialog);
            PremPurchasesDialog dialog = dialogGameObject.GetComponent<PremPurchasesDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// items is a List&lt;object&gt;, so entries of different types can share one list. Telling
        /// them apart is left to ShopListDialog.Setup.
        /// </summary>
        public ShopListDialog ShowShopListDialog(List<object> items, ShopListDialog.BuyClickedHandler onBuyClicked,
            ShopListDialog.PremBuyClickedHandler onBuyPremClicked)
        {
            GameObject dialogGameObject = Instantiate(_shopListDialog);
            ShopListDialog dialog = dialogGameObject.GetComponent<ShopListDialog>();
            dialog.Setup(items, onBuyClicked, onBuyPremClicked);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// The item passed in goes to Setup before the dialog is shown.
        /// </summary>
        public PremPurchaseCompletedDialog ShowPremPurchaseCompletedDialog(PremPurchaseItem item)
        {
            GameObject dialogGameObject = Instantiate(_premPurchaseCompletedDialog);
            PremPurchaseCompletedDialog dialog = dialogGameObject.GetComponent<PremPurchaseCompletedDialog>();
            dialog.Setup(item);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Builds a two-choice prompt from a ThreeButtonDialog by switching off the neutral button.
        /// negativeHandler defaults to null and is still added.
        /// </summary>
        public ThreeButtonDialog ShowRateDialog(ThreeButtonDialog.PositiveHandler positiveHandler,
            ThreeButtonDialog.NegativeHandler negativeHandler = null)
        {
            GameObject dialogGameObject = Instantiate(_rateDialog);
            ThreeButtonDialog dialog = dialogGameObject.GetComponent<ThreeButtonDialog>();
            // Each setter returns the dialog, which lets this chain configure it in one expression
            // before ShowDialog.
            dialog
                .SetTitle("RateDialog_title")
                .SetMessage("RateDialog_message")
                .SetNeutralEnabled(false)
                .AddPositiveHandler(positiveHandler)
                .AddNegativeHandler(negativeHandler);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public OfficeOrdersListDialog ShowOfficeOrdersDialog()
        {
            GameObject dialogGameObject = Instantiate(_officeOrdersDialog);
            OfficeOrdersListDialog dialog = dialogGameObject.GetComponent<OfficeOrdersListDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public OfficeRequestListDialog ShowOfficeRequestsDialog()
        {
            GameObject dialogGameObject = Instantiate(_officeRequestsDialog);
            OfficeRequestListDialog dialog = dialogGameObject.GetComponent<OfficeRequestListDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        public OfficeInventoryDialog ShowOfficeInventoryDialog()
        {
            GameObject dialogGameObject = Instantiate(_officeInventoryDialog);
            OfficeInventoryDialog dialog = dialogGameObject.GetComponent<OfficeInventoryDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// currency is the only input. BetButton calls this with the currency set on the button.
        /// </summary>
        public BetDialog ShowBetDialog(Currency currency)
        {
            GameObject dialogGameObject = Instantiate(_betDialog);
            BetDialog dialog = dialogGameObject.GetComponent<BetDialog>();
            dialog.Setup(currency);
            ShowDialog(dialogGameObject);
            return dialog;
        }

        /// <summary>
        /// Takes no input, like the other list dialogs.
        /// </summary>
        public BetListDialog ShowBetListDialog()
        {
            GameObject dialogGameObject = Instantiate(_betListDialog);
            BetListDialog dialog = dialogGameObject.GetComponent<BetListDialog>();
            ShowDialog(dialogGameObject);
            return dialog;
        }

    }
}
