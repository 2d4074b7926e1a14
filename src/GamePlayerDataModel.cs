/*
 * Holds one player's look: skin colour, name, a set of float fields, and designDresses.
 * designDresses maps category names to design item names, and scene scoring reads it for dress,
 * hair and shoes.
 */
using UnityEngine;
using System.Collections.Generic;
using TallenorPlay;

public class GamePlayerDataModel
{
    public Color skinColor;

    public string playerName;

    public float lianda;
    public float lianxiao;

    public float yanshang;
    public float yanxia;
    public float yankuan;
    public float yanzhai;

    public float bizishang;
    public float bizixia;
    public float bizikuan;
    public float bizizhai;
    public float bizigao;
    public float bizidi;

    public float zuibahou;
    public float zuibabao;
    public float zuibakuan;
    public float zuibazhai;

    public float xiabachang;
    public float xiabaduan;

    public Dictionary<string, string> designDresses;
}
