// Stand-in for the PSDK billing/ads SDK: the event system (ready, billing init, purchases), the manager with its
// billing service (a product catalogue the host fills; purchases fail unless a test sets AnswerPaid) and social service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TabTale.Plugins.PSDK;

namespace TabTale.Plugins.PSDK
{
    public enum BillerErrors
    {
        None,
    }

    public enum PurchaseIAPResultCode
    {
        Success,
        Cancelled,
        Failed,
    }

    public class InAppPurchasableItem
    {
        public string id;
        public string name;
        public string localizedPrice;
        public string currency;
        public decimal price;
    }

    public class PurchaseIAPResult
    {
        public PurchaseIAPResultCode result;
        public InAppPurchasableItem purchasedItem;
    }

    public class PsdkBillingService
    {
        /// <summary>Stand-in only: a test sets it so purchases are paid; otherwise every purchase fails.</summary>
        public static bool AnswerPaid;

        private readonly Dictionary<string, InAppPurchasableItem> mProducts = new Dictionary<string, InAppPurchasableItem>();

        /// <summary>Host side: adds a product to the store catalogue.</summary>
        public void AddProduct(string pId, decimal pPrice, string pCurrency)
        {
            InAppPurchasableItem tItem = new InAppPurchasableItem();
            tItem.id = pId;
            tItem.name = pId;
            tItem.price = pPrice;
            tItem.currency = pCurrency;
            tItem.localizedPrice = pCurrency + " " + pPrice.ToString("F2", CultureInfo.InvariantCulture);
            mProducts[pId] = tItem;
        }

        public void InitBilling()
        {
            PsdkEventSystem.Instance.RaiseNextFrame(delegate { PsdkEventSystem.Instance.RaiseBillingInit(BillerErrors.None); });
        }

        public void PurchaseItem(string pId)
        {
            InAppPurchasableItem tItem;
            mProducts.TryGetValue(pId ?? string.Empty, out tItem);
            PurchaseIAPResult tResult = new PurchaseIAPResult();
            tResult.result = (AnswerPaid && tItem != null) ? PurchaseIAPResultCode.Success : PurchaseIAPResultCode.Failed;
            tResult.purchasedItem = tItem;
            PsdkEventSystem.Instance.RaiseNextFrame(delegate { PsdkEventSystem.Instance.RaiseBillingPurchased(tResult); });
        }

        public decimal GetPriceInLocalCurrency(string pId)
        {
            InAppPurchasableItem tItem;
            return mProducts.TryGetValue(pId ?? string.Empty, out tItem) ? tItem.price : 0m;
        }

        public string GetLocalizedPriceString(string pId)
        {
            InAppPurchasableItem tItem;
            return mProducts.TryGetValue(pId ?? string.Empty, out tItem) ? tItem.localizedPrice : string.Empty;
        }
    }

    public class PsdkSocialService
    {
        public void Init()
        {
        }
    }
}

namespace TabTale
{
    public class PsdkEventSystem : MonoBehaviour
    {
        private static PsdkEventSystem mInstance;
        public static PsdkEventSystem Instance
        {
            get
            {
                if (mInstance == null)
                {
                    GameObject tObject = new GameObject("PsdkEventSystem");
                    DontDestroyOnLoad(tObject);
                    mInstance = tObject.AddComponent<PsdkEventSystem>();
                }
                return mInstance;
            }
        }

        public event Action onPsdkReady;
        public event Action<BillerErrors> onBillingInit;
        public event Action<bool> onBillingPurchaseRestored;
        public event Action<PurchaseIAPResult> onBillingPurchased;

        private bool mReadyRaised;

        private void Update()
        {
            if (!mReadyRaised)
            {
                mReadyRaised = true;
                onPsdkReady?.Invoke();
            }
        }

        internal void RaiseNextFrame(Action pAction)
        {
            StartCoroutine(RaiseAfterFrame(pAction));
        }

        private IEnumerator RaiseAfterFrame(Action pAction)
        {
            yield return null;
            pAction();
        }

        internal void RaiseBillingInit(BillerErrors pError)
        {
            onBillingInit?.Invoke(pError);
        }

        internal void RaiseBillingPurchased(PurchaseIAPResult pResult)
        {
            onBillingPurchased?.Invoke(pResult);
        }
    }

    public class PSDKMgr
    {
        private static PSDKMgr mInstance;
        public static PSDKMgr Instance
        {
            get { return mInstance ?? (mInstance = new PSDKMgr()); }
        }

        /// <summary>Host side: forgets the manager (catalogue, services) and sets purchases back to unpaid.</summary>
        public static void Reset()
        {
            mInstance = null;
            PsdkBillingService.AnswerPaid = false;
        }

        private readonly PsdkBillingService mBilling = new PsdkBillingService();
        private readonly PsdkSocialService mSocial = new PsdkSocialService();

        public PsdkBillingService GetBilling()
        {
            return mBilling;
        }

        public PsdkSocialService GetSocial()
        {
            return mSocial;
        }

        public void AppIsReady()
        {
        }
    }
}
