using UnityEngine;
using System;
using System.Collections;
using System.Text.Json;

namespace TallenorCommon.EmbeddedAdvertising
{
    /// <summary>
    /// A tap prompt at a position of the prompt layer.
    /// </summary>
    public class TallenorDanceOneButtonClickData
    {
        public float ButtonPosX { get; set; }
        public float ButtonPosY { get; set; }
    }

    /// <summary>
    /// A pair of tap prompts joined by a flash.
    /// </summary>
    public class TallenorDanceTwoButtonClickData
    {
        public float Button1PosX { get; set; }
        public float Button1PosY { get; set; }
        public float Button2PosX { get; set; }
        public float Button2PosY { get; set; }
    }

    /// <summary>
    /// The prompts due at ShowTime seconds into the dance.
    /// </summary>
    public class TallenorDanceAppData
    {
        public float ShowTime { get; set; }
        public TallenorDanceOneButtonClickData[] oneButtonClickDatas { get; set; }
        public TallenorDanceTwoButtonClickData[] twoButtonClickDatas { get; set; }
    }

    /// <summary>
    /// A whole dance prompt file, prompts in time order.
    /// </summary>
    public class TallenorDanceButtonIndexData
    {
        public TallenorDanceAppData[] AppDatas { get; set; }
    }

    public class TallenorDanceDataManager
    {
        /// <summary>
        /// Reads the JSON prompt file at a path or file:// url and hands it to the callback on the next
        /// frame; a missing or broken file gives null.
        /// </summary>
        public IEnumerator DownloadDanceData(string pPath, Action<TallenorDanceButtonIndexData> pFinished)
        {
            string tPath = pPath.StartsWith("file://") ? pPath.Substring("file://".Length) : pPath;
            TallenorDanceButtonIndexData tIndexData = null;
            try
            {
                tIndexData = JsonSerializer.Deserialize<TallenorDanceButtonIndexData>(System.IO.File.ReadAllText(tPath));
            }
            catch (Exception tException)
            {
                Debug.LogWarning("TallenorDanceDataManager->DownloadDanceData: " + tPath + ": " + tException.Message);
            }

            yield return null;

            pFinished(tIndexData);
        }
    }
}
