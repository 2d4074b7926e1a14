using TallenorCommon.GlobalCommon;

/// <summary>
/// A UI button that tells the scene which game button it is.
/// </summary>
public interface IGameUIButtonIdentifier
{
    GameButtonId ButtonId { get; }
}

/// <summary>
/// A sprite button with a game button id; shows the pressed sprite while pressed.
/// </summary>
public class GameUISpriteIDButton : TallenorUIWidget<TallenorUISpriteButtonData>, IGameUIButtonIdentifier
{
    public GameButtonId buttonId;

    public GameButtonId ButtonId
    {
        get { return buttonId; }
    }

    protected override void UpdateWidget()
    {
        if (string.IsNullOrEmpty(widgetData.normalSpriteName) && WidgetSprite != null)
        {
            widgetData.normalSpriteName = WidgetSprite.spriteName;
        }
        ShowSprite(Pressed ? widgetData.pressedSpriteName : widgetData.normalSpriteName);
    }
}

/// <summary>
/// An on/off sprite button with a game button id; IsOn swaps its sprite.
/// </summary>
public class GameUISwitchSpriteIDButton : TallenorUIWidget<TallenorUISwitchSpriteButtonData>, IGameUIButtonIdentifier
{
    public GameButtonId buttonId;

    bool mIsOn = true;

    public GameButtonId ButtonId
    {
        get { return buttonId; }
    }

    public bool IsOn
    {
        set
        {
            mIsOn = value;
            UpdateWidget();
        }
    }

    protected override void UpdateWidget()
    {
        if (string.IsNullOrEmpty(widgetData.onSpriteName) && WidgetSprite != null)
        {
            widgetData.onSpriteName = WidgetSprite.spriteName;
        }
        ShowSprite(mIsOn ? widgetData.onSpriteName : widgetData.offSpriteName);
    }
}
