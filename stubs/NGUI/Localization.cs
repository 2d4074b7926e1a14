// Stand-in for the NGUI user-interface library: Localization, texts by key from the "Localization" CSV resource
// (first row KEY and the language column names, then one row per key).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    public static bool localizationHasBeenSet = false;

    private static string[] mLanguages;
    private static Dictionary<string, string[]> mDictionary;
    private static string mLanguage = "language_en";

    /// <summary>
    /// Name of the current language column; an unknown one falls back to the first (English).
    /// </summary>
    public static string language
    {
        get { return mLanguage; }
        set
        {
            mLanguage = value;
            if (Load() && Array.IndexOf(mLanguages, value) < 0)
            {
                mLanguage = mLanguages[0];
            }
        }
    }

    /// <summary>
    /// Text of pKey in the current language (English when empty); an unknown key comes back as it is.
    /// </summary>
    public static string Get(string pKey)
    {
        string[] tValues;
        if (pKey == null || !Load() || !mDictionary.TryGetValue(pKey, out tValues))
        {
            return pKey;
        }
        int tIndex = Math.Max(0, Array.IndexOf(mLanguages, mLanguage));
        string tText = tIndex < tValues.Length ? tValues[tIndex] : null;
        return string.IsNullOrEmpty(tText) && tValues.Length > 0 ? tValues[0] : tText;
    }

    static bool Load()
    {
        if (mDictionary != null)
        {
            return true;
        }
        TextAsset tAsset = Resources.Load("Localization") as TextAsset;
        if (tAsset == null)
        {
            return false;
        }
        List<string[]> tRows = ParseCsv(tAsset.text);
        if (tRows.Count == 0 || tRows[0].Length < 2)
        {
            return false;
        }
        mLanguages = tRows[0][1..];
        mDictionary = new Dictionary<string, string[]>();
        for (int i = 1; i < tRows.Count; i++)
        {
            mDictionary[tRows[i][0]] = Array.ConvertAll(tRows[i][1..], tText => tText.Replace("\\n", "\n"));
        }
        localizationHasBeenSet = true;
        return true;
    }

    static List<string[]> ParseCsv(string pText)
    {
        List<string[]> tRows = new List<string[]>();
        List<string> tFields = new List<string>();
        StringBuilder tField = new StringBuilder();
        bool tQuoted = false;
        pText = pText.TrimStart('\uFEFF');
        for (int i = 0; i <= pText.Length; i++)
        {
            char tChar = i < pText.Length ? pText[i] : '\n';
            if (tQuoted && i < pText.Length)
            {
                if (tChar == '"' && i + 1 < pText.Length && pText[i + 1] == '"')
                {
                    tField.Append('"');
                    i++;
                }
                else if (tChar == '"')
                {
                    tQuoted = false;
                }
                else
                {
                    tField.Append(tChar);
                }
            }
            else if (tChar == '"')
            {
                tQuoted = true;
            }
            else if (tChar == ',' || tChar == '\n')
            {
                tFields.Add(tField.ToString());
                tField.Clear();
                if (tChar == '\n')
                {
                    if (tFields.Count > 1 || tFields[0].Length > 0)
                    {
                        tRows.Add(tFields.ToArray());
                    }
                    tFields.Clear();
                }
            }
            else if (tChar != '\r')
            {
                tField.Append(tChar);
            }
        }
        return tRows;
    }
}
