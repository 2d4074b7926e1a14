using UnityEngine;
using System;

namespace TallenorCommon.GlobalCommon
{
    /// <summary>
    /// A UI widget holding its data; NGUI's OnClick/OnPress messages become its events.
    /// </summary>
    public abstract class TallenorUIWidget<T> : MonoBehaviour where T : class, new()
    {
        public T widgetData = new T();

        public event Action<TallenorUIWidget<T>> onWidgetClicked;
        public event Action<TallenorUIWidget<T>, bool> onWidgetPressed;

        bool mPressed = false;
        UISprite mSprite;

        /// <summary>
        /// Set by the press handler; the widget shows its pressed look while true.
        /// </summary>
        public bool Pressed
        {
            get { return mPressed; }
            set
            {
                mPressed = value;
                UpdateWidget();
            }
        }

        protected UISprite WidgetSprite
        {
            get
            {
                if (mSprite == null)
                {
                    mSprite = GetComponentInChildren<UISprite>(true);
                }
                return mSprite;
            }
        }

        protected void ShowSprite(string pSpriteName)
        {
            UISprite tSprite = WidgetSprite;
            if (tSprite != null && !string.IsNullOrEmpty(pSpriteName))
            {
                tSprite.spriteName = pSpriteName;
            }
        }

        /// <summary>
        /// Shows the widget's look for its state.
        /// </summary>
        protected abstract void UpdateWidget();

        // NGUI messages.
        protected void OnClick()
        {
            if (onWidgetClicked != null)
            {
                onWidgetClicked(this);
            }
        }

        protected void OnPress(bool pIsPressed)
        {
            if (onWidgetPressed != null)
            {
                onWidgetPressed(this, pIsPressed);
            }
        }
    }

    /// <summary>
    /// Sprite names of a button; an empty normal name takes the sprite's own name.
    /// </summary>
    [Serializable]
    public class TallenorUISpriteButtonData
    {
        public string normalSpriteName;
        public string pressedSpriteName;
    }

    /// <summary>
    /// Sprite names of an on/off button; an empty on name takes the sprite's own name.
    /// </summary>
    [Serializable]
    public class TallenorUISwitchSpriteButtonData
    {
        public string onSpriteName;
        public string offSpriteName;
    }

    /// <summary>
    /// Only referenced as a field type.
    /// </summary>
    public class TallenorUILockSwitchSpriteButtonWithStringID : MonoBehaviour
    {
    }
}
