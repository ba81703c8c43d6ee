/*
 * A Dialog that adds nothing; all it does comes from Dialog.
 */
using Branovia.BitcoinDealer.Library.Dialogs;

namespace Branovia.BitcoinDealer.App.View
{
    public class GameMenuDialog : Dialog
    {
    }
}
