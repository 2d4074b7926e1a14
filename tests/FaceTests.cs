/*
 * These tests check how the face controller reloads the player's look and applies face presets. A
 * reload is started by setting ChanceFaceType to UpDate and is finished once the controller
 * reports Idle again. Results are read back through the dress controller: dressed items by
 * category, the renderer linked to each category, and the MegaMorph on that renderer, whose
 * channel percentages hold the face shape. TestWorld.Start must run first, because every helper
 * goes through the shared GameData, face and dress controllers.
 */
using System.Collections.Generic;
using Xunit;
using UnityEngine;
using TallenorCommon.DressOrganization;

public class FaceTests
{
    [Fact]
    public void AFaceRequestReloadsThePlayersDesignWithItsSkinAndMorphs()
    {
        GameMainController tMain = TestWorld.Start();
        GameFaceController tFace = GameFaceController.SharedController;
        // The shared face controller is the one on the main controller's object; a second one
        // added afterwards must not replace it.
        Assert.Same(tMain.GetComponent<GameFaceController>(), tFace);
        GameObject tOther = new GameObject("Other");
        tOther.AddComponent<GameFaceController>();
        // After one frame the extra component has removed itself, but the test expects its
        // GameObject to survive.
        EngineHost.Frame();
        Assert.Same(tFace, GameFaceController.SharedController);
        Assert.True(tOther && tOther.GetComponent<GameFaceController>() == null);

        // Undefined (no face chosen yet) loads Face1; a chosen type loads its own design.
        Reload(tFace);
        AssertPlayer(GamePlayerTypes.Face1);
        GameData.SharedData.CurrentPlayerType = GamePlayerTypes.Face3;
        Reload(tFace);
        AssertPlayer(GamePlayerTypes.Face3);
        // This is the value the face channel 0 should return to once hair_006 forces a fresh
        // apply.
        float tLianDa = GameData.SharedData.CurrentPlayerDatas(GamePlayerTypes.Face3).lianda;

        // The same type again does nothing...
        Morph("face").SetPercent(0, -1f);
        Reload(tFace);
        Assert.Equal(-1f, Morph("face").GetPercent(0));

        // ...unless hair_006 is dressed: it is put on again and the morphs applied anew.
        TallenorDressController tDress = TallenorDressController.SharedController;
        tDress.PrepareDesignStyleItems(new Dictionary<string, string> { { "hair", "hair_006" } });
        tDress.UpdateStyleItems(false, false, false);
        EngineHost.Frame();
        // The reference is kept so the test can show that the reload replaced the hair renderer
        // rather than reusing it.
        SkinnedMeshRenderer tHair = Renderer("hair");
        Reload(tFace);
        Assert.Equal(tLianDa, Morph("face").GetPercent(0));
        Assert.NotSame(tHair, Renderer("hair"));
        Assert.Equal("hair_006", Dressed("hair").StyleItemInfo.name);
    }

    [Fact]
    public void APresetSetsEachFacePartsPairOfChannels()
    {
        TestWorld.Start();
        GameFaceController tFace = GameFaceController.SharedController;
        // The test maps each channel to column 0 or 1, so it needs the two preset columns to
        // differ.
        float[,] tPreset = GameData.SharedData.GetRoleValue(RoleItemTypes.YanShangXia, 1);
        Assert.NotEqual(tPreset[0, 0], tPreset[0, 1]);

        // Face part -> face channel pairs (first gets column 0); Yan also drives the eye meshes 2 lower.
        Dictionary<RoleTypes, int[]> tPairs = new Dictionary<RoleTypes, int[]>
        {
            { RoleTypes.Lian, new[] { 1, 0 } },
            { RoleTypes.Yan, new[] { 2, 3, 4, 5 } },
            { RoleTypes.BiZi, new[] { 6, 7, 8, 9, 10, 11 } },
            { RoleTypes.Zui, new[] { 12, 13, 14, 15 } },
            { RoleTypes.XiaBa, new[] { 16, 17 } },
        };
        // Each face part starts from every face and eye channel set to -1, so any channel the part
        // does not touch still reads -1.
        foreach (KeyValuePair<RoleTypes, int[]> tPair in tPairs)
        {
            for (int i = 0; i < 18; i++)
            {
                Morph("face").SetPercent(i, -1f);
            }
            for (int i = 0; i < 4; i++)
            {
                Morph("eyelash").SetPercent(i, -1f);
                Morph("eyecolor").SetPercent(i, -1f);
            }
            tFace.SetTypeMegaMorph(tPair.Key, 1);
            List<int> tSet = new List<int>(tPair.Value);
            for (int i = 0; i < 18; i++)
            {
                int tAt = tSet.IndexOf(i);
                // A channel's position in its part's list picks the column: even positions take
                // column 0 and odd positions take column 1. For BiZi, channel 8 is at position 2
                // and takes column 0, while channel 9 is at position 3 and takes column 1.
                Assert.Equal(tAt < 0 ? -1f : tPreset[0, tAt % 2], Morph("face").GetPercent(i));
            }
            for (int i = 0; i < 4; i++)
            {
                // Yan fills face channels 2 to 5 from list positions 0 to 3, so eye channel i gets
                // column i % 2, the same as face channel 2 + i.
                float tEye = tPair.Key == RoleTypes.Yan ? tPreset[0, i % 2] : -1f;
                Assert.Equal(tEye, Morph("eyelash").GetPercent(i));
                Assert.Equal(tEye, Morph("eyecolor").GetPercent(i));
            }
        }
    }

    private static void Reload(GameFaceController pFace)
    {
        pFace.ChanceFaceType = GameFaceController.PlayStatus.UpDate;
        // The test fails unless the controller returns to Idle within the bound of 10 given to
        // RunUntil.
        Assert.True(EngineHost.RunUntil(() => pFace.ChanceFaceType == GameFaceController.PlayStatus.Idle, 10));
    }

    /// <summary>
    /// The player's design is dressed, body and face take its skin colour, the morphs its values.
    /// </summary>
    private static void AssertPlayer(GamePlayerTypes pType)
    {
        GamePlayerDataModel tPlayer = GameData.SharedData.CurrentPlayerDatas(pType);
        foreach (KeyValuePair<string, string> tPair in tPlayer.designDresses)
        {
            Assert.Equal(tPair.Value, Dressed(tPair.Key).StyleItemInfo.name);
        }
        Color tSkin = GameData.SharedData.ChangeColorToColor(tPlayer.skinColor);
        Assert.Equal(tSkin, Renderer("body").material.color);
        Assert.Equal(tSkin, Renderer("face").material.color);
        // The order of these fields matches face channels 0 to 17.
        float[] tValues = { tPlayer.lianda, tPlayer.lianxiao, tPlayer.yanshang, tPlayer.yanxia, tPlayer.yankuan,
            tPlayer.yanzhai, tPlayer.bizishang, tPlayer.bizixia, tPlayer.bizikuan, tPlayer.bizizhai, tPlayer.bizigao,
            tPlayer.bizidi, tPlayer.zuibahou, tPlayer.zuibabao, tPlayer.zuibakuan, tPlayer.zuibazhai,
            tPlayer.xiabachang, tPlayer.xiabaduan };
        for (int i = 0; i < 18; i++)
        {
            Assert.Equal(tValues[i], Morph("face").GetPercent(i));
        }
        for (int i = 0; i < 4; i++)
        {
            // Eye channels 0 to 3 take the same values as face channels 2 to 5.
            Assert.Equal(tValues[2 + i], Morph("eyelash").GetPercent(i));
            Assert.Equal(tValues[2 + i], Morph("eyecolor").GetPercent(i));
        }
    }

    private static SkinnedMeshRenderer Renderer(string pCategory)
    {
        return TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers[pCategory];
    }

    private static MegaMorph Morph(string pCategory)
    {
        return Renderer(pCategory).GetComponent<MegaMorph>();
    }

    private static TallenorDressStyleCategoryItemData Dressed(string pCategory)
    {
        return TallenorDressController.SharedController.CurrStyleItemData(pCategory);
    }
}
