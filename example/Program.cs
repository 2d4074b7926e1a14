// The start: the engine's part and no more. Points the engine at Assets/, loads the placeholder art,
// creates the main object holding GameMainController, runs frames and prints what the game computed.
using System;
using UnityEngine;
using TallenorCommon.DressOrganization;
using TallenorCommon.GlobalCommon;

public static class Program
{
    public static void Main()
    {
        EngineHost.Reset(PlaceholderArt.FindAssetsPath());
        PlaceholderArt.RegisterModelItems();

        GameObject tMainObject = new GameObject("Main Controller");
        tMainObject.AddComponent<GameMainController>();
        EngineHost.Frames(60);

        GameData tData = GameData.SharedData;
        Console.WriteLine("Scene: " + GameMainController.SharedController.CurSceneId + ", session " + tData.SessionNumber + ", user group " + tData.Group);
        Console.WriteLine("Language: " + GamePluginManager.ShareManager.Language + " (" + Localization.Get("txt_app_display_name") + ")");
        Console.WriteLine("Player: " + tData.CurrentPlayerDatas(tData.CurrentPlayerType).playerName + ", dressed: "
            + string.Join(", ", TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.Keys));
        foreach (TallenorStoreProductItemData tProduct in tData.StoreProductDatas)
        {
            Console.WriteLine("Product " + tProduct.BundleId + (tProduct.IsObtained() ? ": obtained" : ": not obtained"));
        }
        Console.WriteLine("Outfit score: " + GameScoreManager.SharedScore.TotalScore());
    }
}
