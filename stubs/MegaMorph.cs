// Stand-in for MegaMorph (Mega-Fiers morph-target modifier): keeps the percent set per morph channel.
using System;
using UnityEngine;

public class MegaMorph : MonoBehaviour
{
    private float[] mPercents = new float[0];

    public void SetPercent(int pChannel, float pPercent)
    {
        if (pChannel >= mPercents.Length)
        {
            Array.Resize(ref mPercents, pChannel + 1);
        }
        mPercents[pChannel] = pPercent;
    }

    public float GetPercent(int pChannel)
    {
        return pChannel < mPercents.Length ? mPercents[pChannel] : 0f;
    }
}
