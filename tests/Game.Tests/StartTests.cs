using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void FirstLaunchGrantsStartMoneyOnceAndKeepsTheFirstRunTime()
        {
            Launch();
            long firstRun = BitcoinStaticContainer.GetFirstRunTime();
            Assert.Equal(5000, CurrencyUtils.GetMoneyCount());
            Assert.True(firstRun > 0);

            Relaunch();

            Assert.Equal(5000, CurrencyUtils.GetMoneyCount());
            Assert.Equal(firstRun, BitcoinStaticContainer.GetFirstRunTime());
        }
    }
}
