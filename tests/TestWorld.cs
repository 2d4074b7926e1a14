using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using TabTale;
using TallenorCommon.DressOrganization;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does, on a fresh engine, as a new process would: the engine is
/// pointed at Assets/, the placeholder art is registered and the main object is created.
/// </summary>
public static class TestWorld
{
    /// <summary>
    /// A first run: the kept record is wiped. pBeforeStart runs just before the main object exists
    /// (e.g. to set PlayerPrefs or register level objects).
    /// </summary>
    public static GameMainController Start(Action pBeforeStart = null)
    {
        return Restart(true, pBeforeStart);
    }

    /// <summary>
    /// A later run: the kept record (PlayerPrefs) stays unless pWipeRecord.
    /// </summary>
    public static GameMainController Restart(bool pWipeRecord, Action pBeforeStart = null)
    {
        EngineHost.Quiet = true;
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        EngineHost.Reset(PlaceholderArt.FindAssetsPath());
        if (pWipeRecord)
        {
            PlayerPrefs.DeleteAll();
        }
        PSDKMgr.Reset();
        SetStatic(typeof(GamePluginManager), "mInitialized", false);
        SetStatic(typeof(GameScoreManager), "mSharedInstance", null);
        SetStatic(typeof(TallenorDressAssetManager), "mSharedManager", null);
        PlaceholderArt.RegisterModelItems();
        if (pBeforeStart != null)
        {
            pBeforeStart();
        }
        GameMainController tController = new GameObject("Main Controller").AddComponent<GameMainController>();
        EngineHost.Frame();
        return tController;
    }

    /// <summary>
    /// Runs pRun and fails on an exception the engine logged meanwhile: the engine logs a script's
    /// exception instead of throwing it.
    /// </summary>
    public static void AssertNothingThrown(Action pRun)
    {
        TextWriter tError = Console.Error;
        StringWriter tLog = new StringWriter();
        Console.SetError(tLog);
        try
        {
            pRun();
        }
        finally
        {
            Console.SetError(tError);
        }
        Xunit.Assert.DoesNotContain("Exception:", tLog.ToString());
    }

    private static void SetStatic(Type pType, string pField, object pValue)
    {
        pType.GetField(pField, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, pValue);
    }
}
