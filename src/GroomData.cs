/*
 * Plain holder for a groom's prefab name, skin colour, tag and name.
 */
using UnityEngine;

public class GroomData 
{
    public string groomPerfab;
    public Color groomSkinColor;
    public string groomObjectTag;
    public string name;
}
