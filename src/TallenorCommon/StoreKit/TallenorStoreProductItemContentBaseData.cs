namespace TallenorCommon.StoreKit
{
    /// <summary>
    /// Something a store product gives; each kind says whether it is already owned and how to give it.
    /// </summary>
    public abstract class TallenorStoreProductItemContentBaseData
    {
        public abstract bool IsObtained();

        public abstract void Obtain(bool pIsPurchasedNew);
    }
}
