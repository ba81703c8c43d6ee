/*
 * A dialog that adds nothing to Dialog; all its behavior is inherited.
 */
using Branovia.BitcoinDealer.Library.Dialogs;

namespace Branovia.BitcoinDealer.App.Post
{
    public class PackagesListDialog : Dialog
    {
    }
}
