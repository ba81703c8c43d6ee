/*
 * Tests of the bookmaker scene, run against a separate RatesServer process. Each test instance
 * empties a prices CSV under DataPath, starts the server on a free loopback port reading that CSV,
 * points WEB_REQUEST_HOST at it and registers a Bookmaker scene with per-currency rate,
 * update-list and bet objects. The tests then append price rows or store bets directly, advance
 * engine frames and check texts, colours, bet results and money. Dispose stops the server before
 * the base cleanup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Bookmaker;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Exchange;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Branovia.BitcoinDealer.Tests
{
    public class BookmakerTests : GameTest
    {
        private const string Scene = "Bookmaker";
        /// <summary>
        /// Captured once when the class is first used, so every test shares it. End lies one minute
        /// earlier, which means bets built by NewBet with the default end have already ended.
        /// </summary>
        private static readonly long Now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        private static readonly long End = Now - 60;
        /// <summary>
        /// Parsed from RGBA hex. Show maps index 0 to 4 of this array onto the letters R, O, Y, L,
        /// G in that order.
        /// </summary>
        private static readonly Color[] Colors = new[] { 0xD14354FFu, 0xFF9A18FFu, 0xFFD324FFu, 0xB8AA09FFu, 0x56AE36FFu }.Select(ViewUtils.ConvertRgbaHexColor).ToArray();
        private readonly string _csv;
        private readonly Process _server;

        public BookmakerTests()
        {
            Directory.CreateDirectory(DataPath);
            // The file is truncated for each test, so only rows written by this test reach the
            // server. The path is passed to the server as its first argument.
            File.WriteAllText(_csv = Path.Combine(DataPath, "prices.csv"), "");
            // Binding to port 0 lets the OS pick a free port. The listener is stopped right away
            // so that the server process can bind the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            _server = Process.Start(new ProcessStartInfo("dotnet", $"RatesServer.dll {_csv} {port}")
                { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
            string line;
            // Blocks until the server prints its listening line, so the first game request cannot
            // arrive too early. It also stops if the output ends.
            while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains("RatesServer listening")) { }
            // Directs the game's web requests to the local server. It is set before
            // RegisterScenes, so every scene launched by this test sees it.
            Environment.SetEnvironmentVariable("WEB_REQUEST_HOST", "http://127.0.0.1:" + port);
            RegisterScenes();
        }

        public override void Dispose()
        {
            // The server is killed and waited for before the base cleanup, so it no longer holds
            // the CSV when the next test rewrites it.
            _server.Kill();
            _server.WaitForExit();
            base.Dispose();
        }

        /// <summary>
        /// For every cryptocurrency, creates a rate view, an update list and a bet button, named by
        /// prefix plus currency. Each gets its private _currency field set. The update list's inner
        /// list view also receives the item prefab. One bet-list button and the sprite containers
        /// are added last.
        /// </summary>
        protected override void RegisterScenes() => EngineHost.RegisterScene(Scene, () =>
        {
            foreach (var c in CurrencyItem.Cryptocurrencies)
            {
                GameScenes.New<BookmakerCurrentRateView>("Rate" + c, v => EngineHost.SetField(v, "_currency", c));
                GameScenes.New<BookmakerRateUpdatesList>("Updates" + c, l =>
                {
                    EngineHost.SetField(l, "_currency", c);
                    EngineHost.SetField(Field(l, "_listView"), "_itemPrefab", GameScenes.Prefab<BookmakerRateUpdateView>());
                });
                GameScenes.New<BetButton>("Bet" + c, b => EngineHost.SetField(b, "_currency", c));
            }
            GameScenes.New<BetListButton>("Bets");
            GameScenes.AddSpriteContainers();
        });

        /// <summary>
        /// One row per call, in the form symbol,unix seconds,price. Rows appended after launch are
        /// expected to show up once Minute has run.
        /// </summary>
        private void Price(string symbol, long time, long price) => File.AppendAllText(_csv, $"{symbol},{time},{price}\n");

        /// <summary>
        /// Picks the component of type T whose private _currency equals c. First throws if there is
        /// none.
        /// </summary>
        private static T Of<T>(Currency c) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().First(x => (Currency) Field(x, "_currency") == c);

        /// <summary>
        /// Checks only the Bitcoin rate. The result is whatever RunUntil gives, so a rate that
        /// never arrives fails the calling Assert.True.
        /// </summary>
        private static bool Rate(long btc) => EngineHost.RunUntil(() => BitcoinStaticContainer.GameOptions.GetCurrentRealRate(Currency.Bitcoin) == btc);

        private static bool Active(Component owner, string field) => ((Component) Field(owner, field)).gameObject.activeSelf;

        /// <summary>
        /// Runs 61 frames with 1f as the second argument, enough for the once-a-minute rate updates
        /// the first test waits for.
        /// </summary>
        private static void Minute() => EngineHost.RunFrames(61, 1f);

        /// <summary>
        /// Duration is in ticks, the same unit as UtcTicks: 3,000,000,000 ticks is 300 s, or 5
        /// minutes. The start time is the end minus that duration, so the bet ends exactly at end
        /// (End when end is 0). The bet is added straight to BetUtils, with no dialog involved.
        /// </summary>
        private static Bet NewBet(Currency c, BetType type, long startRate, long forecast = 0, long stake = 100, long end = 0)
        {
            var bet = new Bet { Currency = c, BetType = type, Duration = 3000000000L };
            bet.SetBetValue(stake);
            bet.SetStartRate(startRate);
            bet.SetExactForecast(forecast);
            bet.SetStartTime(DateTimeOffset.FromUnixTimeSeconds(end == 0 ? End : end).UtcTicks - bet.Duration);
            BetUtils.AddBet(bet);
            return bet;
        }

        private static Button Switch(BetDialog d, string field) => ((Component) Field(d, field)).GetComponent<Button>();

        /// <summary>
        /// Each value is an index into the keyboard's digit buttons, so Type(d, 1, 0, 0) enters
        /// 100.
        /// </summary>
        private static void Type(BetDialog d, params int[] digits)
        {
            foreach (var digit in digits)
            {
                Click(((Button[]) Field(Field(d, "_keyboard"), "_digitButtons"))[digit]);
            }
        }

        /// <summary>
        /// Each edge, such as "970R", is split into 970 and R. colour(1000, 970) is looked up in
        /// Colors, and the letter at that index replaces R. The result equals the input only when
        /// every edge has its expected colour; an unknown colour gives index -1 and throws. Pairs
        /// such as 970R and 971O mark the step between two bands.
        /// </summary>
        private static string Show(Func<long, long, Color> colour, string edges) => string.Join(" ", edges.Split(' ')
            .Select(e => e[..^1] + "ROYLG"[Array.IndexOf(Colors, colour(1000, long.Parse(e[..^1])))]));

        [Fact]
        public void RatesComeEveryMinuteAndTheViewsShowTheTrendAndNewestChanges()
        {
            // Prices ten minutes old make Rate(100) the first value shown. Each later row plus
            // Minute moves the view, and the arrow compares with the previous rate.
            Price("BTC", Now - 600, 100);
            Price("ETH", Now - 600, 50);
            Launch(Scene);
            var btc = Of<BookmakerCurrentRateView>(Currency.Bitcoin);
            Func<string> shown = () => btc.GetComponent<Text>().text + (Active(btc, "_upImage") ? " up" : "") + (Active(btc, "_downImage") ? " down" : "");
            Func<Currency, string> rows = c => string.Join(",", Of<BookmakerRateUpdatesList>(c)
                .GetComponentsInChildren<BookmakerRateUpdateView>().Select(v => TextOf(v, "_rateText")));
            Assert.True(Rate(100));
            Assert.Equal("$100", shown());

            Price("BTC", Now - 300, 90);
            Minute();
            Assert.True(Rate(90));
            Assert.Equal("$90 down", shown());

            Price("BTC", Now - 200, 95);
            Minute();
            Assert.True(Rate(95));
            Assert.Equal("$95 up", shown());
            // The update list shows the newest first. The Ethereum list holds one price and keeps
            // its other rows empty.
            Assert.Equal("$95,$90,$100,", rows(Currency.Bitcoin));
            Assert.Equal("$50,,,", rows(Currency.Ethereum));
            Assert.Equal(4, BitcoinStaticContainer.BitcoinDataHelper.GetRateChanges().Count);
        }

        [Fact]
        public void BetButtonOpensTheBetDialogAndAStakeMakesTheBet()
        {
            Price("BTC", Now - 600, 100);
            Launch(Scene);
            Assert.True(Rate(100));
            Click(Of<BetButton>(Currency.Bitcoin).GetComponent<Button>());
            var d = Find<BetDialog>();
            Func<string> gain = () => TextOf(d, "_coefficientText") + " " + TextOf(d, "_gainText");
            Assert.Equal("Bitcoin $100", TextOf(d, "_currencyName") + " " + TextOf(d, "_currentRate"));
            // Without a stake, Make Bet neither closes the dialog nor stores a bet.
            Click(ButtonOf(d, "_makeBetButton"));
            Assert.True(d != null);
            Assert.Empty(BetUtils.GetBets());

            Click(ButtonOf(d, "_betValueButton"));
            Type(d, 1, 0, 0);
            Assert.Equal("x1.47 $146", gain());
            Click(Switch(d, "_fallForecastBack"));
            Assert.Equal("x1.53 $152", gain());
            Click(d.GetComponentsInChildren<BetDurationButton>()[0].GetComponent<Button>());
            Assert.Equal("x1.36 $136", gain());
            Click(ButtonOf(d, "_exactForecastButton"));
            Type(d, 1);
            Assert.Equal("x15.00 $1,500", gain());
            Click(ButtonOf(d, "_makeBetButton"));

            // After the bet is made, the dialog compares equal to null, in the way a destroyed
            // UnityEngine.Object does.
            Assert.True(d == null);
            Assert.Equal(4900, CurrencyUtils.GetMoneyCount());
            var bet = Assert.Single(BetUtils.GetBets());
            // Although the first duration button was clicked, an exact-forecast bet is stored with
            // 864,000,000,000 ticks, that is 86,400 s or 24 hours.
            Assert.Equal((BetType.ExactForecast, 1001L, 100L, 100L, 864000000000L),
                (bet.BetType, bet.GetExactForecast(), bet.GetBetValue(), bet.GetStartRate(), bet.Duration));
        }

        [Fact]
        public void EndedBetsSettleAndAreCollectedOrDismissed()
        {
            // The only BTC price sits at End, where the two ended bets finish. 120 against their
            // start rate of 100 makes the Rise bet win and the Fall bet lose.
            Price("BTC", End, 120);
            Launch(Scene);
            var rise = NewBet(Currency.Bitcoin, BetType.Rise, 100);
            var fall = NewBet(Currency.Bitcoin, BetType.Fall, 100);
            // Ends an hour and 30 s from now, so its countdown starts with 01:00: and it stays
            // unsettled.
            var pending = NewBet(Currency.Bitcoin, BetType.Rise, 100, end: DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3630);
            Click(Find<BetListButton>().GetComponent<Button>());
            var views = Find<BetListDialog>().GetComponentsInChildren<BetListView>();
            Assert.StartsWith("01:00:", ((Text) Field(Field(views[2], "_countdown"), "_text")).text);
            Assert.True(EngineHost.RunUntil(() => rise.Result != BetResult.None && fall.Result != BetResult.None));

            Assert.Equal((BetResult.Win, BetResult.Loose), (rise.GetResult(), fall.GetResult()));
            Assert.Equal("Result rate: $120", TextOf(views[0], "_currentRateText"));
            Click(ButtonOf(views[0], "_winButton"));
            Assert.Equal(5131, CurrencyUtils.GetMoneyCount());
            // The lose button leaves the money unchanged and only removes the bet. Afterwards only
            // the pending bet remains, and its view shows the waiting state.
            Click(ButtonOf(views[1], "_looseButton"));
            Assert.Equal(5131, CurrencyUtils.GetMoneyCount());
            Assert.Equal(pending, Assert.Single(BetUtils.GetBets()));
            Assert.True(((GameObject) Field(Assert.Single(Find<BetListDialog>().GetComponentsInChildren<BetListView>()), "_waitingView")).activeSelf);
        }

        [Fact]
        public void DurationsSetTheirCoefficientsAndAnExactBetLocksOneDay()
        {
            Launch(Scene);
            var d = Dialogs.ShowBetDialog(Currency.Bitcoin);
            EngineHost.RunFrame();
            var buttons = d.GetComponentsInChildren<BetDurationButton>();
            Func<string> shown = () => TextOf(d, "_durationCoefficient") + " " + TextOf(d, "_coefficientText");
            Assert.Equal("x1.13 x1.47", shown());
            // Clicking each of the six duration buttons in turn shows its label, its own
            // coefficient and the resulting bet coefficient.
            Assert.Equal(new[] { "5 min x1.01 x1.31", "10 min x1.03 x1.34", "30 min x1.06 x1.38", "1 h x1.13 x1.47", "6 h x1.25 x1.63", "24 h x1.50 x1.95" },
                buttons.Select(b => { Click(b.GetComponent<Button>()); return b.GetComponentInChildren<Text>().text + " " + shown(); }));
            Click(buttons[0].GetComponent<Button>());
            // Exact forecast forces the 24 h button (buttons[5]). Clicking 5 min afterwards
            // changes nothing and shows one toast.
            Click(ButtonOf(d, "_exactForecastButton"));
            Assert.Equal("x1.50 x15.00", shown());
            Click(buttons[0].GetComponent<Button>());
            Assert.Equal("x1.50 x15.00", shown());
            Assert.Equal(new[] { true }, buttons.Where(b => b.Active).Select(b => b == buttons[5]));
            Assert.Equal(new[] { "An exact rate bet always lasts 24 hours" }, Toasts());
            Click(ButtonOf(d, "_betValueButton"));
            Type(d, 1, 0, 0);
            // The money is lowered and Setup is called again, and the gain shown for the same
            // stake changes to $73.
            CurrencyUtils.AddMoneyCount(-4950);
            d.Setup(Currency.Bitcoin);
            Assert.Equal("x1.13 x1.47 $73", shown() + " " + TextOf(d, "_gainText"));
            Click(Switch(d, "_riseForecastBack"));
            // After switching to a rise forecast, the 5 min choice works again and no second toast
            // appears.
            Click(buttons[0].GetComponent<Button>());
            Assert.Equal("x1.01 x1.31", shown());
            Assert.Single(Toasts());
        }

        [Fact]
        public void SettlementComparesTheEndCandleFoundWithinItsWindow()
        {
            // Each currency's only price lies at a different distance before End: 0, 10 minutes, 3
            // hours and 21 hours.
            Price("BTC", End, 100);
            Price("ETH", End - 600, 100);
            Price("DASH", End - 3 * 3600, 100);
            Price("XMR", End - 21 * 3600, 100);
            Launch(Scene);
            var bets = new[]
            {
                NewBet(Currency.Bitcoin, BetType.Rise, 100), NewBet(Currency.Bitcoin, BetType.Fall, 101),
                NewBet(Currency.Bitcoin, BetType.Fall, 100), NewBet(Currency.Bitcoin, BetType.ExactForecast, 100, 99),
                NewBet(Currency.Bitcoin, BetType.ExactForecast, 100, 102), NewBet(Currency.Ethereum, BetType.Rise, 99),
                NewBet(Currency.Dash, BetType.Fall, 101), NewBet(Currency.Monero, BetType.Rise, 99),
            };
            Click(Find<BetListButton>().GetComponent<Button>());
            // Seven of the eight bets settle. After 30 more frames the Monero bet, whose only
            // price is 21 hours before its end, still has no result.
            Assert.True(EngineHost.RunUntil(() => bets.Count(b => b.Result != BetResult.None) == 7));
            EngineHost.RunFrames(30);

            Assert.Equal("Loose Win Loose Win Loose Win Win None", string.Join(" ", bets.Select(b => b.GetResult())));
            // The Ethereum price ten minutes before End must be found without a request containing
            // histohour?fsym=ETH.
            Assert.DoesNotContain(EngineHost.Log, l => l.Contains("histohour?fsym=ETH"));
        }

        [Fact]
        public void OpeningTheBetListDeletesInvalidBets()
        {
            Launch(Scene);
            long later = Now + 3600;
            var valid = NewBet(Currency.Bitcoin, BetType.Rise, 100, end: later);
            // Each of these six bets breaks one condition: an unknown type, an exact forecast of
            // 0, a zero stake, a zero start rate, the Crystals currency, or a start time of 0.
            // Opening the list deletes them from the view and from the stored data.
            NewBet(Currency.Bitcoin, BetType.Unknown, 100, end: later);
            NewBet(Currency.Bitcoin, BetType.ExactForecast, 100, end: later);
            NewBet(Currency.Bitcoin, BetType.Rise, 100, stake: 0, end: later);
            NewBet(Currency.Bitcoin, BetType.Rise, 0, end: later);
            NewBet(Currency.Crystals, BetType.Rise, 100, end: later);
            NewBet(Currency.Bitcoin, BetType.Rise, 100, end: later).SetStartTime(0);

            Click(Find<BetListButton>().GetComponent<Button>());

            Assert.Single(Find<BetListDialog>().GetComponentsInChildren<BetListView>());
            Assert.Equal(valid, Assert.Single(BitcoinStaticContainer.BitcoinDataHelper.GetBets()));
        }

        [Fact]
        public void ExchangeCountDialogColoursItsRatesAgainstTheRealRate()
        {
            Price("BTC", Now - 600, 1000);
            Launch();
            Assert.True(Rate(1000));
            var d = Dialogs.ShowExchangeCountDialog(Currency.Bitcoin, 1033, 1031, null);
            // These match the bands that ColourBandsFollowMoneyPlusBankMoney expects for a total
            // of 5,000. Buy 1033 is at or past the 1033R edge, and sell 1031 is at or past the
            // 1031G edge.
            Assert.Equal((Colors[0], Colors[4]), (((Text) Field(d, "_buyRateText")).color, ((Text) Field(d, "_sellRateText")).color));
        }

        /// <summary>
        /// Bank money is set to money minus 5000, which makes money plus bank money equal each
        /// listed value when the money is 5000. For example, 49_999 stores a bank money of 44_999.
        /// Every value in one row must give the same bands, and each edge pair sits at a band
        /// boundary.
        /// </summary>
        [Theory]
        [InlineData(new long[] { 49_999 }, true, "970R 971O 990O 991Y 1010Y 1011L 1030L 1031G")]
        [InlineData(new long[] { 50_000, 100_000 }, true, "960R 961O 980O 981Y 1000Y 1001L 1020L 1021G")]
        [InlineData(new long[] { 100_001 }, true, "960R 961O 970O 971Y 990Y 991L 1000L 1001G")]
        [InlineData(new long[] { 5_000, 50_000 }, false, "1008G 1009L 1016L 1017Y 1024Y 1025O 1032O 1033R")]
        [InlineData(new long[] { 50_001, 100_000 }, false, "1008G 1009L 1016L 1017Y 1024Y 1025O 1032O 1033R")]
        [InlineData(new long[] { 100_001 }, false, "1018G 1019L 1026L 1027Y 1034Y 1035O 1042O 1043R")]
        public void ColourBandsFollowMoneyPlusBankMoney(long[] moneys, bool sell, string edges)
        {
            Launch();
            foreach (var money in moneys)
            {
                BitcoinStaticContainer.BitcoinDataHelper.SetLong("CurrencyUtils_bank_money", money - 5000);
                Assert.Equal(edges, Show(sell ? ExchangeUtils.GetSellTextColor : ExchangeUtils.GetBuyTextColor, edges));
            }
        }
    }
}
