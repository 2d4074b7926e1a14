// Stand-in for the maker's Android device bridge (language from the machine's culture, share sheets the host answers),
// its platform settings (device class from Screen/SystemInfo, URL opening), the app-shelf ad icon and the rewarded-ad
// and analytics bridge (no ad ready unless a test sets one; analytics events and purchase reports recorded).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TallenorCommon.GlobalCommon
{
    public class TallenorShareRequest
    {
        public string Service;
        public string ImagePath;
        public string Content;
    }

    public static class TallenorCommonAndroid
    {
        public static event Action shareContentSucceeded;
        public static event Action shareContentCancelled;
        public static event Action<string> shareContentFailed;

        /// <summary>The share sheet showing, null when none.</summary>
        public static TallenorShareRequest ShowingShare { get; private set; }

        /// <summary>Android locale string of the machine's UI culture, e.g. "zh_CN", "ja_JP", "en_US".</summary>
        public static string GetCurrentLanguage()
        {
            CultureInfo tCulture = CultureInfo.CurrentUICulture;
            if (string.IsNullOrEmpty(tCulture.Name))
            {
                return "en";
            }
            string tRegion = null;
            if (tCulture.Name == "zh-Hans" || tCulture.Name == "zh-Hant")
            {
                tRegion = tCulture.Name == "zh-Hans" ? "CN" : "TW";
            }
            else if (!tCulture.IsNeutralCulture)
            {
                try
                {
                    tRegion = new RegionInfo(tCulture.Name).TwoLetterISORegionName;
                }
                catch (ArgumentException)
                {
                }
            }
            string tLanguage = tCulture.TwoLetterISOLanguageName;
            return tRegion == null ? tLanguage : tLanguage + "_" + tRegion;
        }

        public static void ShareContentBySinaWeibo(string pImagePath, string pContent)
        {
            OpenShareSheet("SinaWeibo", pImagePath, pContent);
        }

        public static void ShareContentByFacebook(string pImagePath, string pContent)
        {
            OpenShareSheet("Facebook", pImagePath, pContent);
        }

        private static void OpenShareSheet(string pService, string pImagePath, string pContent)
        {
            TallenorShareRequest tShare = new TallenorShareRequest();
            tShare.Service = pService;
            tShare.ImagePath = pImagePath;
            tShare.Content = pContent;
            ShowingShare = tShare;
        }

        /// <summary>Host side: the share sheet finishes, succeeded or failed with an error.</summary>
        public static void AnswerShare(bool pSucceeded, string pError = null)
        {
            CloseShareSheet();
            if (pSucceeded)
            {
                shareContentSucceeded?.Invoke();
            }
            else
            {
                shareContentFailed?.Invoke(pError);
            }
        }

        /// <summary>Host side: the user closes the share sheet.</summary>
        public static void CancelShare()
        {
            CloseShareSheet();
            shareContentCancelled?.Invoke();
        }

        private static void CloseShareSheet()
        {
            if (ShowingShare == null)
            {
                throw new InvalidOperationException("No share sheet is showing");
            }
            ShowingShare = null;
        }
    }

    public static class TallenorPlatformSpecialSettings
    {
        public const string LocalPathProtocalHeader = "file://";

        /// <summary>Host side: URL schemes (e.g. "fb") of the apps installed on the device.</summary>
        public static readonly HashSet<string> InstalledAppSchemes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static bool LastOpenedOutside { get; private set; }

        private static int ScreenLargerSide
        {
            get { return Math.Max(Screen.width, Screen.height); }
        }

        public static bool IsHighResolutionDevice
        {
            get { return ScreenLargerSide >= 1920; }
        }

        public static bool IsLowResolutionDevice
        {
            get { return ScreenLargerSide < 960; }
        }

        public static bool IsLowEndDevice
        {
            get { return SystemInfo.systemMemorySize < 1024; }
        }

        public static bool CanOpenUrl(string pUrl)
        {
            int tEnd = string.IsNullOrEmpty(pUrl) ? -1 : pUrl.IndexOf(':');
            if (tEnd <= 0)
            {
                return false;
            }
            string tScheme = pUrl.Substring(0, tEnd).ToLowerInvariant();
            return tScheme == "http" || tScheme == "https" || InstalledAppSchemes.Contains(tScheme);
        }

        public static void OpenUrl(string pUrl, bool pOpenOutside)
        {
            LastOpenedOutside = pOpenOutside;
            Application.OpenURL(pUrl);
        }
    }
}

namespace TallenorCommon.EmbeddedAdvertising
{
    public class TallenorAppShelfIconController : MonoBehaviour
    {
        private static TallenorAppShelfIconController mSharedController;
        public static TallenorAppShelfIconController SharedController
        {
            get { return mSharedController; }
        }

        public static void InitAd(string pUrl)
        {
            if (mSharedController == null)
            {
                mSharedController = new GameObject("App Shelf Icon Controller").AddComponent<TallenorAppShelfIconController>();
            }
        }
    }
}

/// <summary>Stand-in for the maker's AppsFlyer purchase reporting: the reported price and currency are recorded.</summary>
public class TallenorAppsFlyerService
{
    public List<KeyValuePair<string, string>> ReportedPurchases { get; } = new List<KeyValuePair<string, string>>();

    public void ReportPurchase(string pPrice, string pCurrency)
    {
        ReportedPurchases.Add(new KeyValuePair<string, string>(pPrice, pCurrency));
    }
}

public class TallenorAdRewardController : MonoBehaviour
{
    private static TallenorAdRewardController mSharedController;
    public static TallenorAdRewardController SharedController
    {
        get
        {
            if (mSharedController == null)
            {
                GameObject tObject = new GameObject("Ad Reward Controller");
                DontDestroyOnLoad(tObject);
                mSharedController = tObject.AddComponent<TallenorAdRewardController>();
            }
            return mSharedController;
        }
    }

    /// <summary>Stand-in only: a test sets a rewarded ad ready; playing it uses it up.</summary>
    public bool HasReadyAd { get; set; }

    public TallenorAppsFlyerService AppFlyerService { get; } = new TallenorAppsFlyerService();

    /// <summary>Analytics events recorded: name and a copy of the data.</summary>
    public List<KeyValuePair<string, Dictionary<string, string>>> RecordedEvents { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public bool IsAdReady()
    {
        return HasReadyAd;
    }

    public IEnumerator PlayRewardVideo(Action<bool> pFinished)
    {
        bool tPlayed = HasReadyAd;
        if (tPlayed)
        {
            HasReadyAd = false;
            yield return null;
        }
        pFinished?.Invoke(tPlayed);
    }

    public void ActivitiesNumberCount(string pEventName, Dictionary<string, string> pData)
    {
        Dictionary<string, string> tData = pData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(pData);
        RecordedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(pEventName, tData));
    }
}
