/*
 * Tracks a selection flag for a face-type button and swaps its background between the selected and
 * unselected textures whenever the flag is set; with no background assigned, only the flag
 * changes.
 */
using UnityEngine;

public class SelectFaceButton : MonoBehaviour
{
    public GamePlayerTypes gameSelectFaceType;
    public Texture2D unSelectBgTexture;
    public Texture2D selectBgTexture;
    public UITexture bgUiTexture;

    bool mSelected = false;
    public bool Selected
    {
        get
        {
            return mSelected;
        }

        set
        {
            mSelected = value;
            if (bgUiTexture != null)
            {
                bgUiTexture.mainTexture = mSelected ? selectBgTexture : unSelectBgTexture;
            }
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
