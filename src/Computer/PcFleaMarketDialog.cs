/*
 * Adds nothing to Dialog; GameScenes builds its prefab for _pcFleaMarketDialog.
 */
using Branovia.BitcoinDealer.Library.Dialogs;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcFleaMarketDialog : Dialog
    {
    }
}
