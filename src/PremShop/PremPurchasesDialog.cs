using Branovia.BitcoinDealer.Library.Dialogs;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class PremPurchasesDialog : Dialog
    {
    }
}
