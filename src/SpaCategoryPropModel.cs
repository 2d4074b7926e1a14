/*
 * One spa category from the config, with its layers, initial paint and items; Items returns the
 * same list the loader fills.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpaCategoryPropModel
{
    public string category;
    public int layer;
    public int texLayer;
    public string initPaint;

    // Items
    public List<SpaItemPropModel> mItems;
    public SpaCategoryPropModel()
    {
        mItems = new List<SpaItemPropModel>();
    }
    public List<SpaItemPropModel> Items
    {
        get
        {
            return mItems;
        }
    }

}
