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
            mContents = pContents;
        }

        private TallenorStoreProductItemContentBaseData[] mContents;

        public string BundleId { get; private set; }
        public string Price { get; set; }
        public string CurrencySymbol { get; set; }

        /// <summary>
        /// Obtained when every content is obtained.
        /// </summary>
        public bool IsObtained()
        {
            foreach (TallenorStoreProductItemContentBaseData tContent in mContents)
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
            foreach (TallenorStoreProductItemContentBaseData tContent in mContents)
            {
                tContent.Obtain(pIsPurchasedNew);
            }
        }
    }
}
