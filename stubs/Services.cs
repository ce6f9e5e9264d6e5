// Stand-ins for the outside services the map screen calls: store billing and platform sign-in.
// Billing always answers unpaid and sign-in always refuses; nothing here sets "full_version".
using System;
using UnityEngine;

namespace Assets.Game.Components
{
    /// <summary>
    /// Store billing stand-in: no purchase ever succeeds and a restore restores nothing.
    /// </summary>
    public class PurchaseService : MonoBehaviour
    {
        public static PurchaseService instance;

        public Action onPurchaseOk;

        public void Awake()
        {
            instance = this;
        }

        public void RestorePurchases()
        {
            Debug.Log("billing: restore purchases: nothing to restore");
        }
    }

    /// <summary>
    /// Platform sign-in stand-in: never authenticated; Authenticate is refused.
    /// </summary>
    public class SocialPlatformService : MonoBehaviour
    {
        public static SocialPlatformService instance;

        public bool IsAuthenticated
        {
            get { return false; }
        }

        public void Awake()
        {
            instance = this;
        }

        public void Authenticate()
        {
            Debug.Log("sign-in: refused");
        }

        public void ShowScore()
        {
            Debug.Log("sign-in: not signed in, no scores to show");
        }
    }
}
