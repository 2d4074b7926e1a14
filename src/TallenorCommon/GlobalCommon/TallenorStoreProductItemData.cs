using System.Collections.Generic;
using TallenorCommon.StoreKit;

namespace TallenorCommon.GlobalCommon
{
    /// <summary>
    /// One store product: its bundle id, the price the store reports and what buying it gives.
    /// </summary>
    public class TallenorStoreProductItemData
    {
        public TallenorStoreProductItemData(string pBundleId, params TallenorStoreProductItemContentBaseData[] pContents)
        {
            BundleId = pBundleId;
            Contents = new List<TallenorStoreProductItemContentBaseData>(pContents);
            Price = string.Empty;
            CurrencySymbol = string.Empty;
        }

        public string BundleId { get; set; }
        public string Price { get; set; }
        public string CurrencySymbol { get; set; }
        public List<TallenorStoreProductItemContentBaseData> Contents { get; private set; }

        /// <summary>
        /// Obtained when every content is obtained.
        /// </summary>
        public bool IsObtained()
        {
            foreach (TallenorStoreProductItemContentBaseData tContent in Contents)
            {
                if (!tContent.IsObtained())
                {
                    return false;
                }
            }
            return true;
        }

        public void Obtain(bool pIsPurchasedNew)
        {
            foreach (TallenorStoreProductItemContentBaseData tContent in Contents)
            {
                tContent.Obtain(pIsPurchasedNew);
            }
        }
    }
}
