/*
 * Returns a farm's sprite for the top or bottom view from two inspector-set arrays indexed by the
 * FarmType enum's integer value. Each array must list sprites in enum order and be long enough for
 * every value used.
 */
using System;
using Branovia.BitcoinDealer.App.Farming;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Shop
{
    public class FarmSpritesContainer : MonoBehaviour
    {
        [Tooltip("Order by FarmType enum")]
        [SerializeField] private Sprite[] _botFarmSprites;
        [Tooltip("Order by FarmType enum")]
        [SerializeField] private Sprite[] _topFarmSprites;

        public Sprite GetFarmSprite(FarmType farmType, FarmViewSide farmViewSide)
        {
            switch (farmViewSide)
            {
                case FarmViewSide.Top:
                    return _topFarmSprites[(int)farmType];
                case FarmViewSide.Bot:
                    return _botFarmSprites[(int)farmType];
                default:
                    // Any side other than Top or Bot throws.
                    throw new ArgumentOutOfRangeException(nameof(farmViewSide), farmViewSide, null);
            }
        }
    }
}
