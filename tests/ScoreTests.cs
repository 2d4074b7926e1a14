using System.Collections.Generic;
using Xunit;
using UnityEngine;
using TallenorCommon.DressOrganization;

public class ScoreTests
{
    /// <summary>
    /// Dresses the game's character as the game does: prepare the design, wait for its art, put it on.
    /// </summary>
    private static void Dress(params string[] pStyleItems)
    {
        TallenorDressController tController = TallenorDressController.SharedController;
        Dictionary<string, string> tDesign = new Dictionary<string, string>();
        foreach (string tItem in pStyleItems)
        {
            tDesign[tItem.Substring(0, tItem.IndexOf('_'))] = tItem;
        }
        tController.PrepareDesignStyleItems(tDesign);
        Assert.True(EngineHost.RunUntil(() => tController.AllWillAddedStyleItemsIsReady, 30));
        tController.UpdateStyleItems(false, true, true);
    }

    [Fact]
    public void TheAwardScoresTheDressedCharacterPerSceneAndInTotal()
    {
        TestWorld.Start();
        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face1;
        Dress("dress_001", "hair_001", "shoes_001", "veil_001", "eyeshadow_001", "lipstick_001");
        // As the dance stage: a bridesmaid is dressed, then the controller is given back to the bride.
        TallenorDressController tController = TallenorDressController.SharedController;
        GameObject tMaid = new GameObject("Bridesmaid");
        new GameObject(GameData.SharedData.CharacterRootBoneName).transform.SetParent(tMaid.transform, false);
        tController.SetDressCharacter(tMaid.transform, GameData.SharedData.CharacterRootBoneName);
        Dress("dress_002", "hair_002", "blush_001");
        tController.SetDressCharacter(GameMainController.SharedController.SceneCharacterTrans, GameData.SharedData.CharacterRootBoneName);
        GameScoreManager tScore = GameScoreManager.SharedScore;
        tScore.setModelWithoutItem(GameSceneNames.SPA, 90);

        // Design worn: dress 60 + hair 40 + shoes 30 + veil 10; makeup 50 + 50 + the rosy suit (2 of limit 2) 30.
        Assert.Equal(140, tScore.SceneScore(GameSceneNames.DressUp));
        Assert.Equal(130, tScore.SceneScore(GameSceneNames.MakeUp));
        Assert.Equal(90, tScore.SceneScore(GameSceneNames.SPA));
        Assert.Equal(360, tScore.TotalScore());
        Assert.Equal(90, tScore.SceneScore(GameSceneNames.SPA));
    }

    [Fact]
    public void DressHairAndShoesScoreTheirConfigOnlyWhenTheWornTextureMatchesTheDesign()
    {
        TestWorld.Start();
        Dress("dress_002", "hair_002", "shoes_001");
        GameScoreManager tScore = GameScoreManager.SharedScore;

        // Face1's design is dress_001, hair_001, shoes_001: dress 50 + hair 30 (not worn) + shoes 30.
        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face1;
        Assert.Equal(110, tScore.SceneScore(GameSceneNames.DressUp));
        // Face2's design is dress_002, hair_002, shoes_002: dress 60 + hair 40 + shoes 20 (not worn).
        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face2;
        Assert.Equal(120, tScore.SceneScore(GameSceneNames.DressUp));
        // Only the dress worn now counts: dress_001 replaces dress_002 and no longer matches.
        Dress("dress_001");
        Assert.Equal(110, tScore.SceneScore(GameSceneNames.DressUp));
    }

    [Fact]
    public void ASuitAddsItsScoreOnceItsLimitIsWorn()
    {
        TestWorld.Start();
        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face3;
        Dress("dress_003", "hair_003", "shoes_001");
        GameScoreManager tScore = GameScoreManager.SharedScore;

        // Two of the princess suit (limit 3): dress 60 + hair 40 + shoes 20, no bonus.
        Assert.Equal(120, tScore.SceneScore(GameSceneNames.DressUp));
        // The veil is the third: + 10 + the suit's 20, and a repeated call counts it once.
        Dress("veil_001");
        Assert.Equal(150, tScore.SceneScore(GameSceneNames.DressUp));
        Assert.Equal(150, tScore.SceneScore(GameSceneNames.DressUp));
        // A makeup item of the rosy suit alone (limit 2) gives no bonus.
        Dress("blush_001");
        Assert.Equal(50, tScore.SceneScore(GameSceneNames.MakeUp));
        // The best outfit of each scene reaches the dance panel's part maximum, 180.
        Dress("shoes_003", "necklace_001", "earring_001", "eyeshadow_001", "lipstick_001");
        Assert.Equal(180, tScore.SceneScore(GameSceneNames.DressUp));
        Assert.Equal(180, tScore.SceneScore(GameSceneNames.MakeUp));

        // A scene scored twice counts its suit items once: one rosy item (limit 2) stays without the bonus.
        GameSceneScore tScene = new GameSceneScore(GameSceneNames.MakeUp);
        tScene.AddSceneCategary = "blush";
        tScene.AddSceneItem = "asset_blush_001_item_001";
        Dictionary<string, GameCategoryModel> tCategorys = new Dictionary<string, GameCategoryModel> { { "blush", new GameCategoryModel("makeup", "blush", 50) } };
        Dictionary<string, GameSuitItemModel> tItems = new Dictionary<string, GameSuitItemModel>
            { { "asset_blush_001_item_001", new GameSuitItemModel("makeup", "rosy", 30, 2, "asset_blush_001_item_001") } };
        Assert.Equal(50, tScene.GetSceneScore(tCategorys, null, tItems));
        Assert.Equal(50, tScene.GetSceneScore(tCategorys, null, tItems));
    }
}
