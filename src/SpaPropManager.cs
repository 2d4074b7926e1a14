/*
 * Loads the spa prop XML from Resources when constructed and keeps the categories in file order.
 * Callers get that same list back, or the item count of the first category whose name matches.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;



public class SpaPropManager
{
    private static string ConfigFilePath = "SpaPropConfigs";

    private List<SpaCategoryPropModel> mSpaCategoryPropModels;
    public SpaPropManager()
    {
        mSpaCategoryPropModels = new List<SpaCategoryPropModel>();
        LoadSpaRootPropInfoDataFromXmlFile(ConfigFilePath);
    }

    private void LoadSpaRootPropInfoDataFromXmlFile(string pPath)
    {
        string file = Resources.Load(pPath).ToString();

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(file);

        if (doc == null)
        {
            Debug.LogError("doc is null.");
            return;
        }

        // Absolute path: the document's root element must be named categorys.
        XmlNode categoriesNode = doc.DocumentElement.SelectSingleNode("/categorys");

        SpaPropModelKit.LoadSpaCategoryPropInfoDataFromXmlFile(mSpaCategoryPropModels, categoriesNode);
    }

    public List<SpaCategoryPropModel> SpaCategoryPropModels()
    {
        return mSpaCategoryPropModels;
    }

    public int CategoryItemNum(string pCategoty)
    {
        foreach (SpaCategoryPropModel categoryModel in mSpaCategoryPropModels)
        {
            if (categoryModel.category == pCategoty)
            {
                return categoryModel.mItems.Count;
            }
        }

        // An unknown category name counts as 0 items.
        return 0;
    }
}
