/*
 * Chooses which side's farm sprite is fetched; FarmView asks for Top.
 */
namespace Branovia.BitcoinDealer.App.Farming
{
    public enum FarmViewSide
    {
        Top,
        Bot,
    }
}
