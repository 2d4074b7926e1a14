/*
 * Holds a background music name and its volume, both fixed at construction; the volume is 0.7
 * unless the caller passes another value.
 */
using UnityEngine;

public class GameBgMusicContentInfo
{
    private string mBgMusicName;
    private float mBgMusicVolum = 0.7f;

    public GameBgMusicContentInfo(string pBgMusicName, float pBgMusicVolum = 0.7f)
    {
        mBgMusicName = pBgMusicName;
        mBgMusicVolum = pBgMusicVolum;
    }

    public string BgMusicName
    {
        get
        {
            return mBgMusicName;
        }
    }

    public float BgMusicVolum
    {
        get
        {
            return mBgMusicVolum;
        }
    }

}
