using UnityEngine;

namespace PelreTor
{
    /// <summary>
    /// The player as the analytics engines see them.
    /// </summary>
    public class User
    {
        /// <value>Stable id of this player on this device.</value>
        public readonly string Id = SystemInfo.deviceUniqueIdentifier;

        /// <value>Real-money purchases made so far.</value>
        public int PurchaseCount { get; set; }

        public User()
        {
        }

        public User(int purchaseCount)
        {
            this.PurchaseCount = purchaseCount;
        }
    }
}
