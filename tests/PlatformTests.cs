/*
 * Checks the plugin manager's platform work against fake device bridges: language choice, share
 * sheets, album, alerts and toasts, web pages, parental gate, activity indicator and device flags.
 * Start sets the UI culture only for the world start, then waits for the store update. Run wraps a
 * manager coroutine so that a flag turns true when it ends. Answer plays a share result, reads the
 * Info alert and clicks OK. The fakes record what was shown or opened, and the tests assert on
 * those records after stepping frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;
using UnityEngine;
using Prime31;
using TallenorCommon.GlobalCommon;

public class PlatformTests
{
    /// <summary>
    /// The language is fixed from CurrentUICulture at start, and a key missing from the table comes
    /// back as the key itself.
    /// </summary>
    [Fact]
    public void TheStartTakesTheDeviceLanguageForTheTexts()
    {
        GamePluginManager tManager = Start("ja-JP");

        Assert.Equal(GameLanguage.Japanese, tManager.Language);
        Assert.Equal("language_ja", Localization.language);
        Assert.Equal("ウェディングデー", Localization.Get("txt_app_display_name"));
        Assert.Equal("txt_no_such_key", Localization.Get("txt_no_such_key"));
    }

    [Fact]
    public void TheLanguageTableOnAndroidAndElsewhere()
    {
        // zh-TW and zh-HK both get the traditional name, and fr-FR gets the English one.
        foreach (var (tCulture, tName) in new[] { ("zh-CN", "婚礼日"), ("zh-TW", "婚禮日"), ("zh-HK", "婚禮日"),
            ("ko-KR", "웨딩 데이"), ("ru-RU", "День свадьбы"), ("fr-FR", "Wedding Day") })
        {
            Start(tCulture);
            Assert.Equal(tName, Localization.Get("txt_app_display_name"));
        }

        // Off Android the engine's system language decides, not the device bridge.
        EngineHost.Platform = RuntimePlatform.WindowsEditor;
        try
        {
            foreach (var (tSystem, tLanguage) in new[] { (SystemLanguage.Chinese, GameLanguage.ChineseSimplified),
                (SystemLanguage.Korean, GameLanguage.Korean), (SystemLanguage.Russian, GameLanguage.Russia),
                (SystemLanguage.German, GameLanguage.English) })
            {
                EngineHost.SystemLanguage = tSystem;
                Assert.Equal(tLanguage, Start("ja-JP").Language);
            }
        }
        finally
        {
            EngineHost.Platform = RuntimePlatform.Android;
            EngineHost.SystemLanguage = SystemLanguage.English;
        }
    }

    /// <summary>
    /// The Weibo sheet carries the image and the content; the title is not among the recorded
    /// fields. The Processing... indicator is off once the result alert is closed.
    /// </summary>
    [Fact]
    public void SharingOpensTheSheetAndAlertsTheResult()
    {
        GamePluginManager tManager = Start();
        string tImage = GameMainController.SharedController.ScreenshotPath;

        bool[] tDone = Run(tManager.ShareContentBySinaWeibo(tImage, "Title", "My dress"));
        EngineHost.Frames(2);
        Assert.Equal("SinaWeibo", TallenorCommonAndroid.ShowingShare.Service);
        Assert.Equal(tImage, TallenorCommonAndroid.ShowingShare.ImagePath);
        Assert.Equal("My dress", TallenorCommonAndroid.ShowingShare.Content);
        Assert.True(EngineHost.ActivityIndicatorShowing);
        Assert.Contains("Processing...", EngineHost.GuiLabels);
        Assert.Equal("Shared on Weibo.", Answer(() => TallenorCommonAndroid.AnswerShare(true), tDone));
        Assert.False(EngineHost.ActivityIndicatorShowing);

        tDone = Run(tManager.ShareContentByFacebook(tImage, "Title", "My dress"));
        EngineHost.Frame();
        Assert.Equal("Facebook", TallenorCommonAndroid.ShowingShare.Service);
        Assert.Equal("Shared on Facebook.", Answer(() => TallenorCommonAndroid.AnswerShare(true), tDone));

        // The mail composer tells no result: no alert to wait for.
        tDone = Run(tManager.ShareContentByMail(tImage, "Subject", "<b>Hi</b>", true, "a@b.example"));
        // StartCoroutine runs a routine up to its first yield at once, so a flag already true
        // shows the mail routine never waits a frame.
        Assert.True(tDone[0]);
        EtceteraEmail tEmail = EtceteraAndroid.LastEmail;
        Assert.Equal(new object[] { "a@b.example", "Subject", "<b>Hi</b>", true, tImage },
            new object[] { tEmail.ToAddress, tEmail.Subject, tEmail.Text, tEmail.IsHTML, tEmail.AttachmentFilePath });
        Assert.False(EngineHost.ActivityIndicatorShowing);
    }

    [Fact]
    public void AlbumAlertAndToastGiveTheUsersAnswers()
    {
        GamePluginManager tManager = Start();
        string tSource = Application.dataPath + "/Resources/brush/brush.png";

        TallenorTextureRefData tPicked = null;
        bool[] tDone = Run(tManager.PhotoAlbumPickImage(Vector2.zero, pData => tPicked = pData));
        EngineHost.Frame();
        EtceteraAndroidManager.ChooseAlbumImage(tSource);
        EngineHost.Frame();
        string tCopy = Path.Combine(Application.persistentDataPath, "screenshot1.png");
        Assert.True(tDone[0]);
        Assert.Equal("file://" + tCopy, tPicked.TextureUrl);
        Assert.Equal(File.ReadAllBytes(tSource), File.ReadAllBytes(tCopy));

        string tShot = GameMainController.SharedController.ScreenshotPath;
        string tSaved = Path.Combine(Application.persistentDataPath, "Gallery", "screenshot.png");
        // A gallery file left from an earlier run is deleted first, so the byte comparison sees
        // only this save.
        if (File.Exists(tSaved))
        {
            File.Delete(tSaved);
        }
        Application.CaptureScreenshot(tShot);
        Run(tManager.PhotoAlbumSaveImage(tShot));
        EngineHost.Frame();
        Assert.Equal("Saved to album.", EtceteraAndroid.LastToast);
        Assert.Equal(File.ReadAllBytes(tShot), File.ReadAllBytes(tSaved));

        // The callback's bool is true for No, the second button, and false for Yes.
        foreach (string tButton in new[] { "No", "Yes" })
        {
            bool? tOther = null;
            Run(tManager.AlertViewShow("Title", "Leave?", "Yes", "No", pOther => tOther = pOther));
            EngineHost.Frame();
            EtceteraAndroidManager.ClickAlertButton(tButton);
            EngineHost.Frame();
            Assert.Equal(tButton == "No", tOther);
        }

        tManager.ShowPromptMessage("Well done", 1.5f);
        Assert.Equal("Well done", EtceteraAndroid.LastToast);
    }

    [Fact]
    public void CancelsAndFailuresTakeTheirBranches()
    {
        GamePluginManager tManager = Start();

        // Failure alerts add a newline and the error text.
        bool[] tDone = Run(tManager.ShareContentByFacebook("x.png", "Title", "Hi"));
        EngineHost.Frame();
        Assert.Equal("Facebook sharing failed.\nno network", Answer(() => TallenorCommonAndroid.AnswerShare(false, "no network"), tDone));
        tDone = Run(tManager.ShareContentBySinaWeibo("x.png", "Title", "Hi"));
        EngineHost.Frame();
        Assert.Equal("Weibo sharing cancelled.", Answer(TallenorCommonAndroid.CancelShare, tDone));

        // tPicked starts non-null, so the null below proves the callback ran with null.
        TallenorTextureRefData tPicked = new TallenorTextureRefData("unset");
        tDone = Run(tManager.PhotoAlbumPickImage(Vector2.zero, pData => tPicked = pData));
        EngineHost.Frame();
        EtceteraAndroidManager.CancelAlbumChooser();
        EngineHost.Frame();
        Assert.True(tDone[0]);
        Assert.Null(tPicked);

        // For a missing file the toast is the failure text with nothing after its newline.
        Run(tManager.PhotoAlbumSaveImage(Path.Combine(Application.persistentDataPath, "missing.png")));
        EngineHost.Frame();
        Assert.Equal("Saving to album failed.\n", EtceteraAndroid.LastToast);
    }

    [Fact]
    public void WebPagesOpenTheGamesUrls()
    {
        GamePluginManager tManager = Start();

        Opened(tManager.WebViewShowContest, "http://studio.example/fashionkids/Wedding/Featured.html", false);
        Opened(tManager.WebViewShowFacebook, "https://www.facebook.com/examplestudio", false);
        // Once fb is among the installed schemes, the Facebook page opens as an fb: profile link
        // outside the app. The scheme is removed again in finally.
        TallenorPlatformSpecialSettings.InstalledAppSchemes.Add("fb");
        try
        {
            Opened(tManager.WebViewShowFacebook, "fb://profile/YOUR_FACEBOOK_PAGE_ID", true);
        }
        finally
        {
            TallenorPlatformSpecialSettings.InstalledAppSchemes.Remove("fb");
        }
        Opened(tManager.WebViewShowMoreGames, "https://play.google.com/store/apps/developer?id=Example+Studio", false);
        Opened(tManager.ShowForParents, "http://www.studio.example/newsdetail_2553012.html", false);
        Opened(tManager.ShowTermsOfUse, "http://studio.example/newsdetail_2553011.html", false);
    }

    [Fact]
    public void GateIndicatorAndDeviceFlags()
    {
        GamePluginManager tManager = Start();

        bool? tPassed = null;
        // The gate's callback runs only after the next frame, with true.
        Run(tManager.ShowParentalGate(pPassed => tPassed = pPassed));
        Assert.Null(tPassed);
        EngineHost.Frame();
        Assert.True(tPassed);

        tManager.StartActivityIndicator("Wait");
        EngineHost.Frame();
        Assert.True(EngineHost.ActivityIndicatorShowing);
        Assert.Contains("Wait", EngineHost.GuiLabels);
        Assert.Contains(tManager.indicatorMaskTexture, EngineHost.GuiTextures);
        tManager.StopActivityIndicator();
        EngineHost.Frame();
        Assert.False(EngineHost.ActivityIndicatorShowing);
        Assert.DoesNotContain("Wait", EngineHost.GuiLabels);

        // The ratio is 1 at 1280x720 and 0.5 at 2560x1440, twice that size each way. The camera
        // flags follow the device model: a generic phone reverses only the front camera, KFTT only
        // the back, and KFJWI both.
        Assert.Equal(1f, tManager.ScreenshotScaleRatio);
        string tModel = EngineHost.DeviceModel;
        try
        {
            EngineHost.SetScreen(2560, 1440);
            Assert.Equal(0.5f, tManager.ScreenshotScaleRatio);
            foreach (var (tDevice, tFront, tBack) in new[] { ("Generic Phone", true, false), ("Amazon KFTT", false, true),
                ("Amazon KFJWI", true, true) })
            {
                EngineHost.DeviceModel = tDevice;
                Assert.Equal(tFront, tManager.FrontFacingCameraIsReversed);
                Assert.Equal(tBack, tManager.BackFacingCameraIsReversed);
            }
        }
        finally
        {
            EngineHost.SetScreen(1280, 720);
            EngineHost.DeviceModel = tModel;
        }

        List<bool> tBackKey = new List<bool>();
        // BackKeyIsTouched reads true the frame after Escape and false the next.
        tManager.StartCoroutine(EachFrame(() => tBackKey.Add(tManager.BackKeyIsTouched)));
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frames(2);
        Assert.Equal(new[] { true, false }, tBackKey);

        // Android 4 and later, 10 and later too, get the dialog theme.
        string tOs = EngineHost.OperatingSystem;
        try
        {
            // The theme is reset before each Start, so the value read is the one Start sets: 2 for
            // Android 10 and 0 for 2.3.6.
            foreach (var (tVersion, tTheme) in new[] { ("Android OS 10 / API-29", 2), ("Android OS 2.3.6 / API-10", 0) })
            {
                EngineHost.OperatingSystem = tVersion;
                EtceteraAndroid.AlertDialogTheme = 0;
                Start();
                Assert.Equal(tTheme, EtceteraAndroid.AlertDialogTheme);
            }
        }
        finally
        {
            EngineHost.OperatingSystem = tOs;
        }
    }

    /// <summary>
    /// The culture is swapped only around TestWorld.Start and restored even if the start throws.
    /// The wait fails the test if the store update takes more than 10 frames.
    /// </summary>
    private static GamePluginManager Start(string pCulture = "en-US")
    {
        CultureInfo tCulture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(pCulture);
        try
        {
            TestWorld.Start();
        }
        finally
        {
            CultureInfo.CurrentUICulture = tCulture;
        }
        // The start ends with the store's price update.
        Assert.True(EngineHost.RunUntil(() => GamePluginManager.ShareManager.StoreProductInfoIsUpdated, 10));
        return GamePluginManager.ShareManager;
    }

    /// <summary>
    /// The routine must still be unfinished while the alert is showing and done one frame after OK,
    /// which shows that it waits for that alert.
    /// </summary>
    private static string Answer(Action pAnswer, bool[] pDone)
    {
        pAnswer();
        EngineHost.Frame();
        string tText = EtceteraAndroid.ShowingAlert.Message;
        Assert.Equal("Info", EtceteraAndroid.ShowingAlert.Title);
        Assert.False(pDone[0]);
        EtceteraAndroidManager.ClickAlertButton("OK");
        EngineHost.Frame();
        Assert.True(pDone[0]);
        return tText;
    }

    private static void Opened(Action pShow, string pUrl, bool pOutside)
    {
        pShow();
        Assert.Equal(pUrl, EngineHost.LastOpenedUrl);
        Assert.Equal(pOutside, TallenorPlatformSpecialSettings.LastOpenedOutside);
    }

    /// <summary>
    /// The flag is a one-element array so the iterator can set it, since iterators cannot take ref
    /// parameters.
    /// </summary>
    private static bool[] Run(IEnumerator pRoutine)
    {
        bool[] tDone = { false };
        GamePluginManager.ShareManager.StartCoroutine(Then(pRoutine, tDone));
        return tDone;
    }

    private static IEnumerator Then(IEnumerator pRoutine, bool[] pDone)
    {
        // Yielding an IEnumerator makes the coroutine wait until that routine ends before the flag
        // is set.
        yield return pRoutine;
        pDone[0] = true;
    }

    private static IEnumerator EachFrame(Action pAction)
    {
        // This loop never ends: pAction runs once per frame, starting the frame after the
        // coroutine starts.
        while (true)
        {
            yield return null;
            pAction();
        }
    }
}
