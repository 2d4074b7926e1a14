/*
 * Describes spa tools loaded from XML and prepares their painting setup. SpaPropModelKit reads
 * each category node and its item children into SpaCategoryPropModel and SpaItemPropModel objects,
 * filling in defaults for missing attributes. At run time, an item first loads its mask, brush and
 * pattern with InitPaintKitDates. InitPaintKit then copies them onto a paint kit, and
 * DestoryPaintKit drops them so the next load starts fresh. Each item keeps a back reference to
 * its category.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;
using TallenorCommon.MakeupSalon;

public class SpaItemPropModel
{
    public string name;
    public OperateMode operateMode;

    public float brushSize;
    public string paintMask;
    /// <summary>
    /// Set by the loader from operateMode: true only for delete.
    /// </summary>
    public bool erase;
    public SpaCategoryPropModel mSpaCategoryPropModel;

    public string textureUI;
    public string textureProp;
    public Vector3 texturePos;
    public Vector3 resPointPos;

    public string voice;

    // paintkit
    public TallenorMakeupPaintKit PaintKit = null;

    // runtime temp data.
    public GameObject mInstance = null;
    /// <summary>
    /// Read from the item's own attributes, not copied from the category.
    /// </summary>
    public int layer;
    public int texLayer;

    public TallenorMakeupPattern.FillMode mFillMode;

    public TallenorMakeupBrush mTallenorMakeupBrush = null;
    public TallenorMakeupMask mTallenorMakeupMask = null;
    public TallenorMakeupPattern mTallenorMakeupPattern = null;

    /// <summary>
    /// Guards InitPaintKitDates so textures load only once, until DestoryPaintKit clears it.
    /// </summary>
    private bool hasInitPaintKitData = false;

    public SpaItemPropModel()
    {
        mInstance = null;
        mSpaCategoryPropModel = null;
        PaintKit = null;
        hasInitPaintKitData = false;
    }

    public GameObject Instance
    {
        set
        {
            mInstance = value;
        }
        get
        {
            return mInstance;
        }
    }
    public void InitPaintKitDates()
    {
        // Items built by the loader get string.Empty rather than null when maskpath is absent, so
        // for them this check does not return early.
        if (paintMask == null)
        {
            return;
        }
        if (hasInitPaintKitData)
        {
            return;
        }

        // The same mask texture backs both the paint mask and the pattern; the brush always comes
        // from the brush/brush resource.
        Texture2D mask = Resources.Load(paintMask) as Texture2D;
        mTallenorMakeupBrush = new TallenorMakeupBrush(Resources.Load("brush/brush") as Texture2D);
        mTallenorMakeupMask = new TallenorMakeupMask(mask);
        mTallenorMakeupPattern = new TallenorMakeupPattern(mask, mFillMode);

        hasInitPaintKitData = true;
    }


    /// <summary>
    /// Call InitPaintKitDates first; with no brush loaded, the size line fails on a null brush. A
    /// null kit leaves everything unchanged.
    /// </summary>
    public void InitPaintKit(TallenorMakeupPaintKit pPaintKit)
    {
        if (pPaintKit != null)
        {
            pPaintKit.SetCurrentCanvasLayer(layer);

            pPaintKit.CurrentBrush = mTallenorMakeupBrush;
            // Brush size is a fraction of the brush mask width: for example, width 64 and
            // brushsize 0.5 give 32. A missing brushsize attribute reads as 0.
            pPaintKit.CurrentBrush.Size = mTallenorMakeupBrush.MaskWidth * brushSize;
            pPaintKit.CurrentPaintMask = mTallenorMakeupMask;
            pPaintKit.CurrentPattern = mTallenorMakeupPattern;
            pPaintKit.IsEraseMode = erase;

            // Keeping the kit is what lets DestoryPaintKit act later.
            PaintKit = pPaintKit;
        }
    }
    public void DestoryPaintKit()
    {
        // Does nothing unless InitPaintKit ran with a kit, so textures loaded without a kit stay
        // loaded and the flag stays set.
        if (PaintKit != null)
        {
            PaintKit = null;
            hasInitPaintKitData = false;
            mTallenorMakeupBrush = null;
            mTallenorMakeupMask = null;
            mTallenorMakeupPattern = null;

            // hack
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }
}


public static class SpaPropModelKit
{
    /// <summary>
    /// A missing attribute gives string.Empty, so string fields filled by the loader are never
    /// null.
    /// </summary>
    public static string StringNodeValue(XmlNode pNode, string pAttribute)
    {
        return pNode.Attributes[pAttribute] != null ? pNode.Attributes[pAttribute].Value : string.Empty;
    }
    /// <summary>
    /// A missing attribute gives 0; a present value is parsed with the current culture and throws
    /// if it is not an integer.
    /// </summary>
    public static int IntNodeValue(XmlNode pNode, string pAttribute)
    {
        return pNode.Attributes[pAttribute] != null ? System.Convert.ToInt32(pNode.Attributes[pAttribute].Value) : 0;
    }
    /// <summary>
    /// Parsed with the invariant culture, so a decimal point is expected, as in 0.5; a missing
    /// attribute gives 0.
    /// </summary>
    public static float FloatNodeValue(XmlNode pNode, string pAttribute)
    {
        return pNode.Attributes[pAttribute] != null ? System.Convert.ToSingle(pNode.Attributes[pAttribute].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
    }
    public static bool BoolNodeValue(XmlNode pNode, string pAttribute)
    {
        if (pNode.Attributes[pAttribute] == null)
        {
            return false;
        }

        // Case-sensitive: only exactly "true" counts, so "True" reads as false.
        if (pNode.Attributes[pAttribute].Value == "true")
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public static OperateMode OperateModeNodeValue(XmlNode pNode, string pAttribute)
    {
        if (pNode.Attributes[pAttribute] == null)
        {
            return OperateMode.none;
        }

        // Values must match exactly, case included; anything unrecognised becomes none.
        if (pNode.Attributes[pAttribute].Value == "add")
        {
            return OperateMode.add;
        }
        else if (pNode.Attributes[pAttribute].Value == "update")
        {
            return OperateMode.update;
        }
        else if (pNode.Attributes[pAttribute].Value == "delete")
        {
            return OperateMode.delete;
        }
        else
        {
            return OperateMode.none;
        }
    }
    public static AtlasType AtlasTypeNodeValue(XmlNode pNode, string pAttribute)
    {
        if (pNode.Attributes[pAttribute] == null)
        {
            return AtlasType.None;
        }

        // Matches "UI" and "Prop" exactly; any other value gives None.
        if (pNode.Attributes[pAttribute].Value == "UI")
        {
            return AtlasType.Ui;
        }
        else if (pNode.Attributes[pAttribute].Value == "Prop")
        {
            return AtlasType.Prop;
        }
        else
        {
            return AtlasType.None;
        }
    }

    public static Vector3 Vector3NodeValue(XmlNode pNode, string pAttribute)
    {
        Vector3 vector3 = Vector3.zero;

        if (pNode.Attributes[pAttribute] == null)
        {
            return vector3;
        }

        string pointValue = pNode.Attributes[pAttribute].Value;
        if (pointValue != null)
        {
            // Expects "x,y,z" with decimal points; fewer than three parts throw.
            string[] coordinateStrings = pointValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            vector3.x = float.Parse(coordinateStrings[0], System.Globalization.CultureInfo.InvariantCulture);
            vector3.y = float.Parse(coordinateStrings[1], System.Globalization.CultureInfo.InvariantCulture);
            vector3.z = float.Parse(coordinateStrings[2], System.Globalization.CultureInfo.InvariantCulture);
            return vector3;
        }
        return vector3;
    }
    public static TallenorMakeupPattern.FillMode FillModeNodeValue(XmlNode pNode, string pAttribute)
    {
        if (pNode.Attributes[pAttribute] == null)
        {
            return TallenorMakeupPattern.FillMode.CanvasArea;
        }
        // The value is lower-cased first, so matching ignores case; missing or unknown values fall
        // back to CanvasArea.
        switch (pNode.Attributes[pAttribute].Value.ToLower())
        {
            case "canvasarea":
                return TallenorMakeupPattern.FillMode.CanvasArea;
            case "brusharea":
                return TallenorMakeupPattern.FillMode.BrushArea;
        }
        return TallenorMakeupPattern.FillMode.CanvasArea;
    }
    public static void LoadSpaItemPropInfoDataFromXmlFile(SpaCategoryPropModel pSCPM, XmlNode pNode)
    {
        // Reads only direct item children; each becomes one model, appended in document order.
        XmlNodeList itemXmlNodeList = pNode.SelectNodes("item");
        foreach (XmlNode itemNode in itemXmlNodeList)
        {
            SpaItemPropModel itemPropModel = new SpaItemPropModel();
            itemPropModel.name = SpaPropModelKit.StringNodeValue(itemNode, "name");

            itemPropModel.operateMode = SpaPropModelKit.OperateModeNodeValue(itemNode, "operateMode");

            itemPropModel.brushSize = SpaPropModelKit.FloatNodeValue(itemNode, "brushsize");

            itemPropModel.paintMask = SpaPropModelKit.StringNodeValue(itemNode, "maskpath");

            // Erase mode is derived rather than read from its own attribute: an operateMode of
            // delete turns it on.
            itemPropModel.erase = SpaPropModelKit.OperateModeNodeValue(itemNode, "operateMode") == OperateMode.delete;

            itemPropModel.textureUI = SpaPropModelKit.StringNodeValue(itemNode, "uiname");

            itemPropModel.textureProp = SpaPropModelKit.StringNodeValue(itemNode, "propname");

            itemPropModel.texturePos = SpaPropModelKit.Vector3NodeValue(itemNode, "proppos");
            itemPropModel.resPointPos = SpaPropModelKit.Vector3NodeValue(itemNode, "pointpos");
            itemPropModel.voice = SpaPropModelKit.StringNodeValue(itemNode, "voice");

            itemPropModel.layer = SpaPropModelKit.IntNodeValue(itemNode, "layer");
            itemPropModel.texLayer = SpaPropModelKit.IntNodeValue(itemNode, "tex_layer");

            itemPropModel.mFillMode = SpaPropModelKit.FillModeNodeValue(itemNode, "fillMode");

            // The back reference lets an item reach its category's settings.
            itemPropModel.mSpaCategoryPropModel = pSCPM;

            pSCPM.mItems.Add(itemPropModel);
        }
    }

    public static void LoadSpaCategoryPropInfoDataFromXmlFile(List<SpaCategoryPropModel> pListSCPM, XmlNode pNode)
    {
        // Only direct category children are read; each category's items are loaded before the
        // category is appended.
        XmlNodeList categoryXmlNodeList = pNode.SelectNodes("category");
        foreach (XmlNode categoryNode in categoryXmlNodeList)
        {
            SpaCategoryPropModel model = new SpaCategoryPropModel();

            model.category = SpaPropModelKit.StringNodeValue(categoryNode, "name");
            model.layer = SpaPropModelKit.IntNodeValue(categoryNode, "layer");
            model.texLayer = SpaPropModelKit.IntNodeValue(categoryNode, "tex_layer");
            model.initPaint = SpaPropModelKit.StringNodeValue(categoryNode, "initPaint");

            LoadSpaItemPropInfoDataFromXmlFile(model, categoryNode);

            pListSCPM.Add(model);
        }
    }
}
