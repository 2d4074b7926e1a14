/*
 * Makes a button whose prop sprite can be dragged. Pressing swaps from the UI icon to the prop
 * sprite, disables the collider and scales the prop; dragging moves the prop under the touch
 * within a screen margin; ending a drag animates the prop back before the icon and collider are
 * restored. mAllowDrag gates the drag handlers, and mIsDraging links a press release to a drag
 * end, so only one of the two paths restores the button. The two status enums choose which sprite
 * stays visible in each phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUIDragButton : MonoBehaviour
{
    public enum ButtonStaticTypes
    {
        PropHidden = 0,
        PropShow,
    }
    public enum ButtonMoveTypes
    {
        UiHidden = 0,
        UiShow,
    }
    /// <summary>
    /// buttonStaticStatus decides whether the prop hides at rest; buttonMoveStatus decides whether
    /// the UI icon hides while pressed or dragged.
    /// </summary>
    public ButtonStaticTypes buttonStaticStatus;
    public ButtonMoveTypes buttonMoveStatus;

    #region Fields
    public UISprite uiButtonAtlas;
    public UISprite propButtonAtlas;
    public GameObject propPoint;
    public  bool pixelSnap = true;
    public  float propLocalScale = 1.0f;
    public  bool isCuke = false;
    public  bool isNoseStrip = false;

    private string mIconSelectedSpriteName;

    private SpaItemPropModel mButtonData;
    private Camera mUICamera;
    private bool mAllowDrag = true;
    /// <summary>
    /// Local position of the prop at press time; the drag-end tween returns the prop here.
    /// </summary>
    private Vector3 mPropOriginPos;
    #endregion

    #region MonoBehaviour
    void Start()
    {
        Init();
    }
    #endregion

    #region Virtual/Overridable Methods
    protected virtual void Init()
    {
        // An ObjectCamera set before Start is kept; otherwise the nearest camera among the parents
        // is used.
        if (mUICamera == null)
        {
            mUICamera = gameObject.GetComponentInParent<Camera>();
        }

        SwitchUiSprite(false);
    }

    public virtual void OnPressItem(GameObject go, bool isPressed)
    {
        if (isPressed)
        {
            SwitchUiSprite(true);
            gameObject.GetComponent<Collider>().enabled = false;

            mPropOriginPos = propButtonAtlas.transform.localPosition;
            // Example: with propLocalScale 1.5, a scale of 1 becomes 1.5 on press and is divided
            // back to 1 on a release without a drag.
            propButtonAtlas.transform.localScale = propButtonAtlas.transform.localScale * propLocalScale;
        }
        else
        {
            // If a drag started, the release leaves the restore to ResetDragIconPosition.
            if (!IsDragingItem)
            {
                SwitchUiSprite(false);
                gameObject.GetComponent<Collider>().enabled = true;
                propButtonAtlas.transform.localScale = propButtonAtlas.transform.localScale / propLocalScale;
            }
        }
    }

    public virtual void OnDragItemStart(GameObject go)
    {
        if (!mAllowDrag)
        {
            return;
        }

        mIsDraging = true;
        mDragIsBreaked = false;
    }

    public virtual void OnDragItemUpdate(GameObject go, Vector2 delta)
    {
        if (!mAllowDrag)
        {
            return;
        }
        if (!mIsDraging)
        {
            return;
        }

        Vector3 touchPoint = UICamera.currentTouch.pos;
		// The clamped screen point is widened to a Vector3 with z = 0 before ScreenToWorldPoint.
		propButtonAtlas.transform.position = ObjectCamera.ScreenToWorldPoint(LimitRange(new Vector2(touchPoint.x, touchPoint.y)));
    }

    public virtual void OnDragItemEnd(GameObject go)
    {
        if (!mAllowDrag)
        {
            return;
        }

        StartCoroutine(ResetDragIconPosition());
    }
    #endregion

    #region Methods
    // use for drag click interactive from SectionItem
    public void UpdateDragIconPosition(Vector3 pLocalPosition)
    {
        uiButtonAtlas.transform.localPosition = pLocalPosition;
    }

    /// <summary>
    /// Waits for the frame to finish, clears both drag flags, then tweens the prop back over 0.3 s
    /// and waits the same time, so the sprite swap and the collider re-enable happen after the prop
    /// arrives. isCuke props are hidden before the tween starts.
    /// </summary>
    private IEnumerator ResetDragIconPosition()
    {
        yield return new WaitForEndOfFrame();

        mIsDraging = false;
        mDragIsBreaked = false;
        if (isCuke)
        {
            propButtonAtlas.enabled = false;
        }
		iTween.MoveTo(propButtonAtlas.gameObject, iTween.Hash("position", mPropOriginPos, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.3f);

        SwitchUiSprite(false, true);

        gameObject.GetComponent<Collider>().enabled = true;
        propButtonAtlas.MakePixelPerfect();
    }

    /// <summary>
    /// Runs when DragIsBreaked is set to true: it ends the drag and moves uiButtonAtlas to the
    /// stored prop origin.
    /// </summary>
    private void StopDrag()
    {
        if (!mAllowDrag)
        {
            return;
        }

        mIsDraging = false;
        UpdateDragIconPosition(mPropOriginPos);
    }
    #endregion

    #region Properties
    public SpaItemPropModel ItemData
    {
        get
        {
            return mButtonData;
        }

        set
        {
            // mButtonData must be non-null, because its sprite names are read at once; both
            // sprites are resized to match, and the resting visibility is reapplied.
            mButtonData = value;

            uiButtonAtlas.spriteName = mButtonData.textureUI;
            uiButtonAtlas.MakePixelPerfect();
            propButtonAtlas.spriteName = mButtonData.textureProp;
            propButtonAtlas.MakePixelPerfect();

            SwitchUiSprite(false);
        }
    }

    public Camera ObjectCamera
    {
        get
        {
            return mUICamera;
        }

        set
        {
            mUICamera = value;
        }
    }

    public bool AllowDragItem
    {
        get
        {
            return mAllowDrag;
        }

        set
        {
            mAllowDrag = value;
        }
    }

    private bool mIsDraging = false;
    public bool IsDragingItem
    {
        get
        {
            return mIsDraging;
        }
    }

    private bool mDragIsBreaked = false;
    public bool DragIsBreaked 
    {
        get
        {
            return mDragIsBreaked;
        }

        set
        {
            mDragIsBreaked = value;
            if (mDragIsBreaked)
            {
                StopDrag();
            }
        }
    }
    #endregion

    #region Tools
    /// <summary>
    /// Keeps the point within 10%-80% of screen width and 5%-95% of height; on a 1000x800 screen, x
    /// is clamped to 100-800 and y to 40-760.
    /// </summary>
    private Vector2 LimitRange(Vector2 pCurrentPosition)
    {
        pCurrentPosition.x = Mathf.Clamp(pCurrentPosition.x, Screen.width * 0.1f, Screen.width * 0.8f);
        pCurrentPosition.y = Mathf.Clamp(pCurrentPosition.y, Screen.height * 0.05f, Screen.height * 0.95f);

        return pCurrentPosition;
    }

    /// <summary>
    /// true shows the prop and hides the icon only under UiHidden. false shows the icon and hides
    /// the prop only under PropHidden; at drag end it hides the icon again for nose-strip items.
    /// </summary>
    private void SwitchUiSprite(bool pStatus, bool pIsEnd = false)
    {
        if (pStatus)
        {
            if (buttonMoveStatus == ButtonMoveTypes.UiHidden)
            {
                uiButtonAtlas.enabled = false;

            }
            propButtonAtlas.enabled = true;

        }
        else
        {
            if (buttonStaticStatus == ButtonStaticTypes.PropHidden)
            {
                propButtonAtlas.enabled = false;

            }
            uiButtonAtlas.enabled = true;
            // delete tweezers
            if (pIsEnd && isNoseStrip)
                uiButtonAtlas.enabled = false;
        }
    }
    #endregion
}
