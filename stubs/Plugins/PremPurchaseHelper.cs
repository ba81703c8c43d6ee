// Stand-in for the store billing service: no real payment is ever taken.
using System;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Stores
{
    public class PremPurchaseHelper : MonoBehaviour
    {
        /// <summary>Raised with the sku of each paid purchase, before its onResult.</summary>
        public event Action<string> PurchaseCompleted;

        /// <summary>Stand-in only: when true, purchases are paid. Only tests set it.</summary>
        public bool PaysForTests { get; set; }

        /// <summary>Calls onResult with null when paid, else with a non-empty error.</summary>
        public void MakePurchase(string sku, Action<string> onResult)
        {
            if (!PaysForTests)
            {
                onResult?.Invoke("billing_unavailable");
                return;
            }
            PurchaseCompleted?.Invoke(sku);
            onResult?.Invoke(null);
        }
    }
}
