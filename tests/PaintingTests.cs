/*
 * Drives the makeup painting code on a test face and checks the pixels it leaves. Each test starts
 * a fresh world. NewFace builds an orthographic camera and a face carrying a gradient texture,
 * Step builds a layer whose canvas mask is open only on the left half, and Stroke turns texture
 * pixel coordinates into screen touches for GameMakeupController. The paint kit, the spa item
 * config, the drag-and-drop controls and the timed effects are checked the same way: set state,
 * send input or frames through UICamera and EngineHost, then assert on pixels, transforms and
 * flags.
 */
using System.Collections.Generic;
using Xunit;
using UnityEngine;
using TallenorCommon.MakeupSalon;

public class PaintingTests
{
    /// <summary>
    /// The stroke from (8,16) to (28,16) paints red at (8,16) and at (14,17), one row off the line
    /// but inside the 8 pixel brush. Pixel (8,4), twelve rows away, keeps its base colour. Columns
    /// 16 to 31 stay untouched because Step's canvas mask is white only in columns 0 to 15.
    /// </summary>
    [Fact]
    public void MakeupPaintsTheTouchedFaceInsideTheMaskAndTheSavedTextureCarriesIt()
    {
        Texture2D tTexture;
        Color[] tBase;
        GameMakeupController tMakeup = StartMakeup(out tTexture, out tBase);
        tMakeup.SetMakeupData(Step(1, Color.red));
        Stroke(tMakeup, 8, 16, 28, 16);

        Assert.Equal(Color.red, tTexture.GetPixel(8, 16));
        Assert.Equal(Color.red, tTexture.GetPixel(14, 17));
        Assert.Equal(tBase[4 * 32 + 8], tTexture.GetPixel(8, 4));
        for (int tY = 0; tY < 32; tY++)
        {
            for (int tX = 16; tX < 32; tX++)
            {
                Assert.Equal(tBase[tY * 32 + tX], tTexture.GetPixel(tX, tY));
            }
        }

        // GameData holds the painted texture object itself, and a face targeted later is given
        // that same object.
        Assert.Same(tTexture, GameData.SharedData.mMakeupTexture);
        Texture2D tOther;
        Transform tNextFace = NewFace(32, out tOther);
        tMakeup.SetMakeupTarget(tNextFace);
        Assert.Same(tTexture, tNextFace.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
    }

    /// <summary>
    /// Layer 2 is painted blue before layer 1 paints red at (8,8), yet blue stays visible, so the
    /// higher layerId covers the lower one whatever the stroke order.
    /// </summary>
    [Fact]
    public void LayersStackInOrderEraseClearsAndResetsDropTheCurrentLayerOrAll()
    {
        Texture2D tTexture;
        Color[] tBase;
        GameMakeupController tMakeup = StartMakeup(out tTexture, out tBase);
        tMakeup.SetMakeupData(Step(2, Color.blue));
        Stroke(tMakeup, 8, 8);
        tMakeup.SetMakeupData(Step(1, Color.red));
        Stroke(tMakeup, 8, 8);
        Stroke(tMakeup, 8, 24);
        Assert.Equal(Color.blue, tTexture.GetPixel(8, 8));
        Assert.Equal(Color.red, tTexture.GetPixel(8, 24));

        tMakeup.MakeupKit.IsEraseMode = true;
        Stroke(tMakeup, 8, 24);
        Assert.Equal(tBase[24 * 32 + 8], tTexture.GetPixel(8, 24));

        tMakeup.MakeupKit.IsEraseMode = false;
        Stroke(tMakeup, 8, 24);
        // ResetCurrentStepType drops only layer 1, the step set last: the red just repainted at
        // (8,24) goes, while layer 2's blue at (8,8) stays.
        tMakeup.ResetCurrentStepType();
        Assert.Equal(tBase[24 * 32 + 8], tTexture.GetPixel(8, 24));
        Assert.Equal(Color.blue, tTexture.GetPixel(8, 8));

        tMakeup.ResetAll();
        Assert.Equal(tBase, tTexture.GetPixels());
    }

    /// <summary>
    /// With CanvasArea the 2x1 pattern spans the whole 32 pixel canvas, so column 21 (u about 0.66)
    /// falls in its green half. With BrushArea it spans each 8 pixel stamp. A stamp centred on
    /// column 24 covers about 20 to 27, so it shows red at 21 and green at 26.
    /// </summary>
    [Fact]
    public void ThePatternIsTakenOverTheCanvasOrInsideEachStamp()
    {
        TestWorld.Start();
        Texture2D tTexture;
        TallenorMakeupPaintKit tKit = new TallenorMakeupPaintKit(NewFace(32, out tTexture).gameObject);
        tKit.CurrentBrush = new TallenorMakeupBrush(Solid(8, Color.white));
        Texture2D tPattern = new Texture2D(2, 1);
        tPattern.SetPixels(new Color[] { Color.red, Color.green });
        tKit.CurrentPattern = new TallenorMakeupPattern(tPattern, TallenorMakeupPattern.FillMode.CanvasArea);
        tKit.Paint(new Vector2(0.75f, 0.75f));
        tKit.PaintEnd();
        Assert.Equal(Color.green, tTexture.GetPixel(21, 24));
        tKit.CurrentPattern = new TallenorMakeupPattern(tPattern, TallenorMakeupPattern.FillMode.BrushArea);
        tKit.Paint(new Vector2(0.75f, 0.25f));
        Assert.Equal(Color.red, tTexture.GetPixel(21, 8));
        Assert.Equal(Color.green, tTexture.GetPixel(26, 8));
    }

    /// <summary>
    /// The shipped config has two cleansers, three masks and no pimple items. UV 0.25 and 0.75 on
    /// the 64 pixel face hit pixels (16,16) and (48,48).
    /// </summary>
    [Fact]
    public void SpaItemsFromTheShippedConfigSetUpThePaintKit()
    {
        TestWorld.Start();
        SpaPropManager tManager = new SpaPropManager();
        Assert.Equal(2, tManager.CategoryItemNum("cleanser"));
        Assert.Equal(3, tManager.CategoryItemNum("mask"));
        Assert.Equal(0, tManager.CategoryItemNum("pimple"));
        List<SpaItemPropModel> tCleanser = tManager.SpaCategoryPropModels()[0].Items;
        SpaItemPropModel tMud = tManager.SpaCategoryPropModels()[1].Items[0];
        Texture2D tTexture;
        TallenorMakeupPaintKit tKit = new TallenorMakeupPaintKit(NewFace(64, out tTexture).gameObject);
        Color tBase = tTexture.GetPixel(16, 16);

        Use(tCleanser[0], tKit, 0.25f);
        Assert.Equal(16f, tKit.CurrentBrush.Size);
        Assert.False(tKit.IsEraseMode);
        Use(tMud, tKit, 0.75f);
        Assert.Equal(Color.white, tTexture.GetPixel(16, 16));
        Assert.Equal(Color.white, tTexture.GetPixel(48, 48));

        // The second cleanser switches the kit to a 32 brush in erase mode, and its stroke at 0.25
        // brings (16,16) back to the base colour.
        Use(tCleanser[1], tKit, 0.25f);
        Use(tCleanser[1], tKit, 0.75f);
        Assert.Equal(32f, tKit.CurrentBrush.Size);
        Assert.True(tKit.IsEraseMode);
        Assert.Equal(tBase, tTexture.GetPixel(16, 16));
        Assert.Equal(Color.white, tTexture.GetPixel(48, 48));

        // The item keeps the kit it was set up with until DestoryPaintKit sets it to null.
        Assert.Same(tKit, tCleanser[1].PaintKit);
        tCleanser[1].DestoryPaintKit();
        Assert.Null(tCleanser[1].PaintKit);
        // The item is set up again on its next use.
        Use(tCleanser[1], tKit, 0.25f);
        Assert.Same(tKit, tCleanser[1].PaintKit);

        // The config's decimal points read the same on a device whose locale writes a comma.
        System.Globalization.CultureInfo tCulture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes 0,5 for a half. The asserts pass only if the config's points are read as
        // decimal points, while the commas in proppos still separate components. The finally block
        // restores the culture for the tests that follow.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            System.Xml.XmlDocument tItem = new System.Xml.XmlDocument();
            tItem.LoadXml("<item brushsize=\"0.5\" proppos=\"0,-40.5,0\"/>");
            Assert.Equal(0.5f, SpaPropModelKit.FloatNodeValue(tItem.DocumentElement, "brushsize"));
            Assert.Equal(new Vector3(0f, -40.5f, 0f), SpaPropModelKit.Vector3NodeValue(tItem.DocumentElement, "proppos"));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = tCulture;
        }
    }

    /// <summary>
    /// A press at the screen centre puts the tool at Vector3.up, the record's offset Vector3.right
    /// turned by its 90 degree z angle. A drag keeps that offset from the finger's world point,
    /// counts one onDragUpdate, and swaps colliders: the shield takes touches while the tool's own
    /// collider is off.
    /// </summary>
    [Fact]
    public void TheMakeupToolFollowsTheFingerAndTheCleanerShowsItsSelection()
    {
        TestWorld.Start();
        Camera tCamera = new GameObject("UI Camera").AddComponent<Camera>();
        tCamera.orthographic = true;
        BoxCollider tShield = Child(tCamera, "Shield").AddComponent<BoxCollider>();
        tShield.enabled = false;
        GameObject tToolObject = Child(tCamera, "Tool");
        tToolObject.AddComponent<UISprite>();
        BoxCollider tToolCollider = tToolObject.AddComponent<BoxCollider>();
        GameMakeupToolController tTool = tToolObject.AddComponent<GameMakeupToolController>();
        tTool.targetShieldTrans = tShield.transform;
        tTool.TargetButtonRecord = tToolObject.AddComponent<GameUIButtonRecordScript>();
        tTool.TargetButtonRecord.targetLocalEulr = new Vector3(0f, 0f, 90f);
        tTool.TargetButtonRecord.targetOffSetPos = Vector3.right;
        int tUpdates = 0;
        tTool.onDragUpdate += pTool => tUpdates++;
        GameMakeupCleanerController tCleaner = new GameObject("Cleaner").AddComponent<GameMakeupCleanerController>();
        tCleaner.selectSprite = new GameObject("Select");
        tCleaner.selectSprite.SetActive(false);
        List<bool> tCleanerPresses = new List<bool>();
        tCleaner.OnPress += (pObject, pIsPressed) => tCleanerPresses.Add(pIsPressed);
        EngineHost.Frame();

        UICamera.Press(tToolObject, new Vector2(640f, 360f));
        Assert.True(tToolObject.transform.position == Vector3.up);
        UICamera.Drag(tToolObject, new Vector2(960f, 360f));
        Assert.True(tToolObject.transform.position == tCamera.ScreenToWorldPoint(new Vector3(960f, 360f, 0f)) + Vector3.up);
        Assert.Equal(1, tUpdates);
        Assert.True(tShield.enabled);
        Assert.False(tToolCollider.enabled);
        // On release the tool returns to local (-480, 130, 0) with no rotation, and both colliders
        // are restored.
        UICamera.Release(tToolObject, new Vector2(960f, 360f));
        Assert.True(tToolObject.transform.localPosition == new Vector3(-480f, 130f, 0f));
        Assert.True(tToolObject.transform.localEulerAngles == Vector3.zero);
        Assert.False(tShield.enabled);
        Assert.True(tToolCollider.enabled);

        // The select sprite appears only on release, while OnPress reports the press as true and
        // the release as false.
        UICamera.Press(tCleaner.gameObject, Vector2.zero);
        Assert.False(tCleaner.selectSprite.activeSelf);
        UICamera.Release(tCleaner.gameObject, Vector2.zero);
        Assert.True(tCleaner.selectSprite.activeSelf);
        Assert.Equal(new List<bool> { true, false }, tCleanerPresses);
    }

    /// <summary>
    /// The prop's screen point is held inside x 128 to 1024 and y 36 to 684, so (1270, 5) lands at
    /// (1024, 36) and (10, 719) at (128, 684).
    /// </summary>
    [Fact]
    public void TheDragButtonClampsThePropToTheWindowAndReturnsIt()
    {
        TestWorld.Start();
        Camera tCamera = new GameObject("UI Camera").AddComponent<Camera>();
        tCamera.orthographic = true;
        GameObject tButtonObject = Child(tCamera, "Tool Button");
        BoxCollider tCollider = tButtonObject.AddComponent<BoxCollider>();
        GameUIDragButton tButton = tButtonObject.AddComponent<GameUIDragButton>();
        tButton.uiButtonAtlas = tButtonObject.AddComponent<UISprite>();
        tButton.propButtonAtlas = Child(tButton, "Prop").AddComponent<UISprite>();
        tButton.propLocalScale = 2f;
        Transform tProp = tButton.propButtonAtlas.transform;
        tProp.localPosition = new Vector3(1f, 2f, 0f);
        UIEventListener tListener = UIEventListener.Get(tButtonObject);
        tListener.onPress = tButton.OnPressItem;
        tListener.onDragStart = tButton.OnDragItemStart;
        tListener.onDrag = tButton.OnDragItemUpdate;
        tListener.onDragEnd = tButton.OnDragItemEnd;
        EngineHost.Frame();
        Assert.False(tButton.propButtonAtlas.enabled);

        UICamera.Press(tButtonObject, new Vector2(640f, 360f));
        Assert.True(tButton.propButtonAtlas.enabled);
        Assert.True(tProp.localScale == Vector3.one * 2f);
        UICamera.Release(tButtonObject, new Vector2(640f, 360f));
        Assert.True(tProp.localScale == Vector3.one);
        Assert.False(tButton.propButtonAtlas.enabled);
        Assert.True(tCollider.enabled);

        UICamera.Press(tButtonObject, new Vector2(640f, 360f));
        UICamera.Drag(tButtonObject, new Vector2(1270f, 5f));
        Assert.True(tProp.position == tCamera.ScreenToWorldPoint(new Vector3(1024f, 36f, 0f)));
        UICamera.Drag(tButtonObject, new Vector2(10f, 719f));
        Vector3 tDropped = tCamera.ScreenToWorldPoint(new Vector3(128f, 684f, 0f));
        Assert.True(tProp.position == tDropped);
        UICamera.Release(tButtonObject, new Vector2(10f, 719f));
        Assert.False(tCollider.enabled);

        // After release the collider stays off while the prop glides home. Five frames in it is
        // part way, more than 0.01 from either end. Ten frames later it sits at (1, 2, 0) with
        // scale 1 and is hidden again.
        EngineHost.Frames(5);
        float tLeft = Vector3.Distance(tProp.localPosition, new Vector3(1f, 2f, 0f));
        Assert.InRange(tLeft, 0.01f, Vector3.Distance(tDropped, new Vector3(1f, 2f, 0f)) - 0.01f);
        Assert.True(tButton.propButtonAtlas.enabled);
        EngineHost.Frames(10);
        Assert.True(tProp.localPosition == new Vector3(1f, 2f, 0f));
        Assert.True(tProp.localScale == Vector3.one);
        Assert.False(tButton.propButtonAtlas.enabled);
        Assert.True(tButton.uiButtonAtlas.enabled);
        Assert.True(tCollider.enabled);
    }

    /// <summary>
    /// The sign survives 40 frames and is gone by frame 48. The still strip is shown at frame 88
    /// and turns off within 30 more frames; once moved, it stays on for 90 frames.
    /// </summary>
    [Fact]
    public void TheStillNoseStripBlinksUntilMovedAndThePimpleSignGoes()
    {
        TestWorld.Start();
        GameObject tStrip = new GameObject("Nose Strip");
        UISprite tSprite = tStrip.AddComponent<UISprite>();
        tStrip.AddComponent<NoseStripGliter>();
        GameObject tSign = new GameObject("Pimple Sign");
        tSign.AddComponent<PimpleUiSignAutoDestory>();
        EngineHost.Frames(40);
        Assert.True(tSign != null);
        EngineHost.Frames(8);
        Assert.True(tSign == null);
        EngineHost.Frames(40);
        Assert.True(tSprite.enabled);
        Assert.True(EngineHost.RunUntil(() => !tSprite.enabled, 30));

        tStrip.transform.position = Vector3.one;
        EngineHost.Frames(20);
        Assert.False(EngineHost.RunUntil(() => !tSprite.enabled, 90));
    }

    /// <summary>
    /// Starts the game and sets a new 32 pixel face as the makeup target; pBase is its texture's first pixels.
    /// </summary>
    static GameMakeupController StartMakeup(out Texture2D pTexture, out Color[] pBase)
    {
        TestWorld.Start();
        Transform tFace = NewFace(32, out pTexture);
        pBase = pTexture.GetPixels();
        GameMakeupController.SharedController.SetMakeupTarget(tFace);
        return GameMakeupController.SharedController;
    }

    /// <summary>
    /// The camera's orthographic half height of 0.5 makes the view one world unit tall. Each pixel
    /// gets red x/pSize and green y/pSize, so pixel (8,4) of 32 is (0.25, 0.125, 0.5, 1) and no two
    /// pixels share a colour.
    /// </summary>
    static Transform NewFace(int pSize, out Texture2D pTexture)
    {
        Camera tCamera = new GameObject("Main Camera").AddComponent<Camera>();
        // The MainCamera tag makes this camera Camera.main.
        tCamera.tag = "MainCamera";
        tCamera.orthographic = true;
        tCamera.orthographicSize = 0.5f;
        GameObject tFace = new GameObject("Face");
        tFace.transform.position = new Vector3(0f, 0f, 2f);
        SkinnedMeshRenderer tRenderer = tFace.AddComponent<SkinnedMeshRenderer>();
        tRenderer.sharedMesh = PlaceholderArt.NewQuad();
        tRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
        pTexture = new Texture2D(pSize, pSize);
        for (int tY = 0; tY < pSize; tY++)
        {
            for (int tX = 0; tX < pSize; tX++)
            {
                pTexture.SetPixel(tX, tY, new Color((float)tX / pSize, (float)tY / pSize, 0.5f, 1f));
            }
        }
        tRenderer.sharedMaterial.mainTexture = pTexture;
        return tFace.transform;
    }

    /// <summary>
    /// A step with a 64 wide brush (8 pixels), a mask open on the left half and a plain colour.
    /// </summary>
    static MakeupStepData Step(int pLayer, Color pColor)
    {
        MakeupStepData tStep = new MakeupStepData();
        tStep.layerId = pLayer;
        tStep.brushMask = Solid(64, Color.white);
        tStep.canvasMask = new Texture2D(32, 32);
        for (int tY = 0; tY < 32; tY++)
        {
            for (int tX = 0; tX < 16; tX++)
            {
                tStep.canvasMask.SetPixel(tX, tY, Color.white);
            }
        }
        // A 1x1 pattern gives every painted pixel exactly pColor.
        tStep.patternMask = Solid(1, pColor);
        return tStep;
    }

    /// <summary>
    /// The finger moves over the face through the centres of the given texture pixels (32 wide).
    /// </summary>
    static void Stroke(GameMakeupController pMakeup, params int[] pPixels)
    {
        // Values come in x, y pairs, and the i + 1 check skips a trailing odd value. Each texel
        // spans 22.5 screen pixels, with the face starting 280 pixels from the left, so pixel
        // (8,16) is touched at its centre, (471.25, 371.25).
        for (int i = 0; i + 1 < pPixels.Length; i += 2)
        {
            pMakeup.ProcessMakeupUpdate(new Vector3(280f + (pPixels[i] + 0.5f) * 22.5f, (pPixels[i + 1] + 0.5f) * 22.5f, 0f));
        }
        pMakeup.ProcessMakeupEnd();
    }

    static void Use(SpaItemPropModel pItem, TallenorMakeupPaintKit pKit, float pUV)
    {
        // Both init calls run on every use, which is how an item whose kit was destroyed gets set
        // up again.
        pItem.InitPaintKitDates();
        pItem.InitPaintKit(pKit);
        pKit.Paint(new Vector2(pUV, pUV));
        pKit.PaintEnd();
    }

    static Texture2D Solid(int pSize, Color pColor)
    {
        Texture2D tTexture = new Texture2D(pSize, pSize);
        // ConvertAll maps each of the pSize * pSize slots to pColor.
        tTexture.SetPixels(System.Array.ConvertAll(new Color[pSize * pSize], pPixel => pColor));
        return tTexture;
    }

    static GameObject Child(Component pParent, string pName)
    {
        GameObject tChild = new GameObject(pName);
        tChild.transform.parent = pParent.transform;
        return tChild;
    }
}
