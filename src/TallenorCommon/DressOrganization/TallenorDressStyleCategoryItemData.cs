namespace TallenorCommon.DressOrganization
{
    /// <summary>
    /// A dress category of the catalogue. Basic ones are always dressed, random ones are picked by
    /// PrepareRandomStyleItems, and putting one on takes off the category it covers.
    /// </summary>
    public class TallenorDressCategoryInfo
    {
        public string name;
        public bool isBasic;
        public bool isRandom;
        public string covers;
    }

    /// <summary>
    /// A style item: its category and the model pack it belongs to (empty when free).
    /// </summary>
    public class TallenorDressStyleItemInfo
    {
        public string name;
        public string category;
        public string modelPack;
    }

    /// <summary>
    /// A model item: the art resource a style item is dressed with.
    /// </summary>
    public class TallenorDressModelItemInfo
    {
        public string name;
    }

    /// <summary>
    /// A catalogue style item with the model item it links to.
    /// </summary>
    public class TallenorDressStyleCategoryItemData
    {
        public TallenorDressStyleItemInfo StyleItemInfo;
        public TallenorDressModelItemInfo linkedModelItemInfo;

        public TallenorDressStyleCategoryItemData(string pName, string pCategory, string pModelItem, string pModelPack)
        {
            StyleItemInfo = new TallenorDressStyleItemInfo();
            StyleItemInfo.name = pName;
            StyleItemInfo.category = pCategory;
            StyleItemInfo.modelPack = pModelPack;
            linkedModelItemInfo = new TallenorDressModelItemInfo();
            linkedModelItemInfo.name = pModelItem;
        }
    }
}
