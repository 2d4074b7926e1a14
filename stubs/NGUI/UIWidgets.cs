// Stand-in for the NGUI user-interface library: its widgets (UIWidget, UILabel, UISprite, UITexture), UIAtlas,
// UIRoot, UIPlaySound and NGUITools.FindInParents. Widgets keep their values; nothing is drawn.
using UnityEngine;

/// <summary>
/// Base of the NGUI widgets: size in UI units, colour.
/// </summary>
public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;

    public virtual Texture mainTexture
    {
        get { return null; }
        set { }
    }

    /// <summary>
    /// Takes the size of the widget's texture, when it has one.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 tPos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(tPos.x), Mathf.Round(tPos.y), Mathf.Round(tPos.z));
        Vector3 tScale = transform.localScale;
        transform.localScale = new Vector3(Mathf.Sign(tScale.x), Mathf.Sign(tScale.y), 1f);
        Texture tTexture = mainTexture;
        if (tTexture != null)
        {
            width = tTexture.width;
            height = tTexture.height;
        }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
    public UIAtlas atlas;
}

public class UITexture : UIWidget
{
    private Texture mTexture;

    public override Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

public class UIAtlas : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 640;
}

/// <summary>
/// Plays a sound on click in NGUI; here only its enabled switch matters (no audio output).
/// </summary>
public class UIPlaySound : MonoBehaviour
{
}

public static class NGUITools
{
    public static T FindInParents<T>(GameObject pGo) where T : Component
    {
        return pGo == null ? null : pGo.GetComponentInParent<T>();
    }

    public static T FindInParents<T>(Transform pTrans) where T : Component
    {
        return pTrans == null ? null : pTrans.GetComponentInParent<T>();
    }
}
