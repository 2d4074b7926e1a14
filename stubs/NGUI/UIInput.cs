// Stand-in for the NGUI user-interface library: touch input (UICamera with its host side Press/Drag/Release/Click,
// UIEventListener, UIDragDropItem). The host touches a GameObject the way NGUI's camera would after its raycast.
using UnityEngine;

/// <summary>
/// NGUI's event camera. The static Press/Drag/Release/Click are the host's finger: they fill currentTouch and send
/// OnPress/OnDragStart/OnDrag/OnDragEnd/OnClick to the touched object as NGUI does.
/// </summary>
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public GameObject pressed;
        public bool dragStarted;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static int currentTouchID = 0;

    /// <summary>
    /// Finger down on pTarget; an inactive target, a disabled collider or a flat BoxCollider is not hit.
    /// </summary>
    public static void Press(GameObject pTarget, Vector2 pScreenPos)
    {
        currentTouch = new MouseOrTouch();
        currentTouch.pos = currentTouch.lastPos = pScreenPos;
        if (IsHit(pTarget))
        {
            currentTouch.pressed = pTarget;
            Notify(pTarget, "OnPress", true);
        }
    }

    /// <summary>
    /// Finger moved to pScreenPos over pTarget; the pressed object gets OnDragStart on the first move, then OnDrag.
    /// </summary>
    public static void Drag(GameObject pTarget, Vector2 pScreenPos)
    {
        MouseOrTouch tTouch = currentTouch;
        tTouch.lastPos = tTouch.pos;
        tTouch.pos = pScreenPos;
        tTouch.delta = pScreenPos - tTouch.lastPos;
        if (tTouch.pressed == null || tTouch.delta == Vector2.zero)
        {
            return;
        }
        if (!tTouch.dragStarted)
        {
            tTouch.dragStarted = true;
            Notify(tTouch.pressed, "OnDragStart", null);
        }
        Notify(tTouch.pressed, "OnDrag", tTouch.delta);
    }

    /// <summary>
    /// Finger up at pScreenPos over pTarget: OnDragEnd after a drag, OnPress(false), OnClick when not dragged.
    /// </summary>
    public static void Release(GameObject pTarget, Vector2 pScreenPos)
    {
        MouseOrTouch tTouch = currentTouch;
        if (pScreenPos != tTouch.pos)
        {
            Drag(pTarget, pScreenPos);
        }
        GameObject tPressed = tTouch.pressed;
        if (tPressed != null)
        {
            if (tTouch.dragStarted)
            {
                Notify(tPressed, "OnDragEnd", null);
            }
            Notify(tPressed, "OnPress", false);
            if (!tTouch.dragStarted && pTarget == tPressed)
            {
                Notify(tPressed, "OnClick", null);
            }
        }
        tTouch.pressed = null;
        tTouch.dragStarted = false;
    }

    public static void Click(GameObject pTarget)
    {
        Press(pTarget, currentTouch.pos);
        Release(pTarget, currentTouch.pos);
    }

    static bool IsHit(GameObject pGo)
    {
        if (pGo == null || !pGo.activeInHierarchy)
        {
            return false;
        }
        Collider tCollider = pGo.GetComponent<Collider>();
        if (tCollider == null)
        {
            return true;
        }
        BoxCollider tBox = tCollider as BoxCollider;
        return tCollider.enabled && (tBox == null || (tBox.size.x != 0f && tBox.size.y != 0f));
    }

    static void Notify(GameObject pGo, string pMessage, object pArg)
    {
        if (pGo == null || !pGo.activeInHierarchy)
        {
            return;
        }
        if (pArg == null)
        {
            pGo.SendMessage(pMessage, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            pGo.SendMessage(pMessage, pArg, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/// <summary>
/// Turns the NGUI messages a GameObject receives into delegate calls.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public BoolDelegate onPress;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    void OnPress(bool pIsPressed) { if (onPress != null) onPress(gameObject, pIsPressed); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 pDelta) { if (onDrag != null) onDrag(gameObject, pDelta); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }

    public static UIEventListener Get(GameObject pGo)
    {
        UIEventListener tListener = pGo.GetComponent<UIEventListener>();
        return tListener != null ? tListener : pGo.AddComponent<UIEventListener>();
    }
}

/// <summary>
/// NGUI's drag-and-drop item: follows the finger while dragged, its collider off meanwhile.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    protected Transform mTrans;
    protected Collider mCollider;
    protected UIRoot mRoot;
    protected Transform mParent;
    protected int mTouchID = int.MinValue;
    protected bool mDragging;

    protected virtual void Start()
    {
        mTrans = transform;
        mCollider = GetComponent<Collider>();
        mRoot = NGUITools.FindInParents<UIRoot>(mTrans.parent);
    }

    protected virtual void OnDragStart()
    {
        if (enabled && mTouchID == int.MinValue)
        {
            StartDragging();
        }
    }

    protected virtual void StartDragging()
    {
        if (!mDragging)
        {
            mDragging = true;
            OnDragDropStart();
        }
    }

    protected virtual void OnDragDropStart()
    {
        mTouchID = UICamera.currentTouchID;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        if (mCollider != null)
        {
            mCollider.enabled = false;
        }
    }

    /// <summary>
    /// Screen delta to UI units (root's manualHeight over the screen height).
    /// </summary>
    protected virtual void OnDrag(Vector2 pDelta)
    {
        if (mDragging && enabled && mTouchID == UICamera.currentTouchID)
        {
            OnDragDropMove(mRoot != null ? pDelta * (mRoot.manualHeight / (float)Screen.height) : pDelta);
        }
    }

    protected virtual void OnDragDropMove(Vector2 pDelta)
    {
        mTrans.localPosition += new Vector3(pDelta.x, pDelta.y, 0f);
    }

    protected virtual void OnDragEnd()
    {
        if (mDragging && enabled && mTouchID == UICamera.currentTouchID)
        {
            mDragging = false;
            mTouchID = int.MinValue;
            OnDragDropEnd();
        }
    }

    protected virtual void OnDragDropEnd()
    {
        if (mCollider != null)
        {
            mCollider.enabled = true;
        }
    }
}
