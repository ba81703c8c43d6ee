/*
 * Picks a text color for an offered exchange rate by comparing it with the real rate. The
 * thresholds depend on the player's cash plus bank money. Colors run red, orange, yellow, lime,
 * green. When selling, a higher sell rate is greener. When buying, a lower buy rate is greener. In
 * each branch the checks run from the first band upward, and the first match wins.
 */
using UnityEngine;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Utils;

namespace Branovia.BitcoinDealer.App.Exchange
{
    public class ExchangeUtils
    {
        /// <summary>
        /// Colors are decoded once from packed RGBA hex values and shared by both methods.
        /// </summary>
        private static readonly Color RedRateColor = ViewUtils.ConvertRgbaHexColor(0xD14354FFu);
        private static readonly Color OrangeRateColor = ViewUtils.ConvertRgbaHexColor(0xFF9A18FFu);
        private static readonly Color YellowRateColor = ViewUtils.ConvertRgbaHexColor(0xFFD324FFu);
        private static readonly Color LimeRateColor = ViewUtils.ConvertRgbaHexColor(0xB8AA09FFu);
        private static readonly Color GreenRateColor = ViewUtils.ConvertRgbaHexColor(0x56AE36FFu);

        /// <summary>
        /// Each band is a multiple of realRate, and any rate above the last band falls through to
        /// green. With money 30,000 and realRate 1000: 965 is at most 970, so red; 985 gives
        /// orange; 1005 gives yellow; 1025 gives lime; 1040 gives green.
        /// </summary>
        public static Color GetSellTextColor(long realRate, long sellRate)
        {
            long money = CurrencyUtils.GetMoneyCount() +
                                    CurrencyUtils.GetBankMoneyCount();
            // The test is strict, so exactly 50,000 uses the middle branch, while the buy method
            // puts 50,000 in its first branch.
            if (money < 50000)
            {
                if (sellRate <= realRate * 0.97f)
                {
                    return RedRateColor;
                }

                if (sellRate <= realRate * 0.99f)
                {
                    return OrangeRateColor;
                }

                if (sellRate <= realRate * 1.01f)
                {
                    return YellowRateColor;
                }

                if (sellRate <= realRate * 1.03f)
                {
                    return LimeRateColor;
                }
            }
            else if (money <= 100000)
            {
                // In this branch each band is one percent lower, so an offer equal to realRate
                // already reads yellow.
                if (sellRate <= realRate * 0.96f)
                {
                    return RedRateColor;
                }

                if (sellRate <= realRate * 0.98f)
                {
                    return OrangeRateColor;
                }

                if (sellRate <= realRate * 1.0f)
                {
                    return YellowRateColor;
                }

                if (sellRate <= realRate * 1.02f)
                {
                    return LimeRateColor;
                }
            }
            else
            {
                // Above 100,000 the bands are narrower. A sell rate equal to realRate shows lime,
                // and only a rate above it shows green.
                if (sellRate <= realRate * 0.96f)
                {
                    return RedRateColor;
                }

                if (sellRate <= realRate * 0.97f)
                {
                    return OrangeRateColor;
                }

                if (sellRate <= realRate * 0.99f)
                {
                    return YellowRateColor;
                }

                if (sellRate <= realRate * 1.0f)
                {
                    return LimeRateColor;
                }
            }

            return GreenRateColor;
        }
    
        /// <summary>
        /// The order is the reverse of selling: a rate close to realRate is green, and anything
        /// above the top band falls through to red. With money 200,000 and realRate 1000: 1015
        /// gives green, 1030 gives yellow, and 1050 gives red.
        /// </summary>
        public static Color GetBuyTextColor(long realRate, long buyRate)
        {
            long money = CurrencyUtils.GetMoneyCount() +
                         CurrencyUtils.GetBankMoneyCount();
            // This branch and the next use identical thresholds, so for buying only the step above
            // 100,000 changes the result.
            if (money <= 50_000)
            {
                if (buyRate <= realRate * 1.008f)
                {
                    return GreenRateColor;
                }
                
                if (buyRate <= realRate * 1.016f)
                {
                    return LimeRateColor;
                }
                
                if (buyRate <= realRate * 1.024f)
                {
                    return YellowRateColor;
                }
                
                if (buyRate <= realRate * 1.032f)
                {
                    return OrangeRateColor;
                }
            }
            else if (money <= 100_000)
            {
                if (buyRate <= realRate * 1.008f)
                {
                    return GreenRateColor;
                }
                
                if (buyRate <= realRate * 1.016f)
                {
                    return LimeRateColor;
                }
                
                if (buyRate <= realRate * 1.024f)
                {
                    return YellowRateColor;
                }
                
                if (buyRate <= realRate * 1.032f)
                {
                    return OrangeRateColor;
                }
            }
            else
            {
                // Above 100,000 every threshold moves up by 0.01 of realRate, so wealthier players
                // see green at slightly higher prices.
                if (buyRate <= realRate * 1.018f)
                {
                    return GreenRateColor;
                }
                
                if (buyRate <= realRate * 1.026f)
                {
                    return LimeRateColor;
                }
                
                if (buyRate <= realRate * 1.034f)
                {
                    return YellowRateColor;
                }
                
                if (buyRate <= realRate * 1.042f)
                {
                    return OrangeRateColor;
                }
            }

            return RedRateColor;
        }
    }
}
