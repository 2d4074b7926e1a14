/*
 * Lays out a thirds grid overlay at start: four shadow strips and four lines sized to the screen
 * in the UIRoot's virtual units.
 */
using UnityEngine;

public class GamePhotoGrid : MonoBehaviour
{

    public UISprite mShadowLeft;
    public UISprite mShadowRight;
    public UISprite mShadowTop;
    public UISprite mShadowBottom;

    public UISprite mLineLeft;
    public UISprite mLineRight;
    public UISprite mLineTop;
    public UISprite mLineBottom;




	// Use this for initialization
	void Start ()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        // Converts screen width to UI units with integer math: 1920x1080 with manualHeight 640
        // gives 1920 * 640 / 1080 = 1137. The height expressions below reduce to manualHeight.
        mShadowTop.width = Screen.width * root.manualHeight / Screen.height;
        mShadowBottom.width = Screen.width * root.manualHeight / Screen.height;

        mShadowLeft.height = Screen.height * root.manualHeight / Screen.height;
        mShadowRight.height = Screen.height * root.manualHeight / Screen.height;

        mLineTop.width = Screen.width * root.manualHeight / Screen.height;
        mLineBottom.width = Screen.width * root.manualHeight / Screen.height;

        mLineLeft.height = Screen.height * root.manualHeight / Screen.height;
        mLineRight.height = Screen.height * root.manualHeight / Screen.height;


        Vector3 pos = mLineLeft.transform.localPosition;
        // Placing lines a sixth of the extent either side of center cuts it into thirds. For
        // example, 1137 / 6 = 189, so the vertical lines sit at x = -189 and 189.
        pos.x = -((Screen.width * root.manualHeight / Screen.height) / 6);
        mLineLeft.transform.localPosition = pos;

        pos = mLineRight.transform.localPosition;
        pos.x = (Screen.width * root.manualHeight / Screen.height) / 6;
        mLineRight.transform.localPosition = pos;

        pos = mLineTop.transform.localPosition;
        // mLineTop goes to negative y and mLineBottom to positive y; with manualHeight 640 these
        // are -106 and 106.
        pos.y = -((Screen.height * root.manualHeight / Screen.height) / 6);
        mLineTop.transform.localPosition = pos;

        pos = mLineBottom.transform.localPosition;
        pos.y = (Screen.height * root.manualHeight / Screen.height) / 6;
        mLineBottom.transform.localPosition = pos;
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
