using UnityEngine;

namespace TallenorCommon.GlobalCommon
{
    /// <summary>
    /// Refers to a texture by url: a resource name, or a local file behind the local-path header.
    /// </summary>
    public class TallenorTextureRefData
    {
        private string mTextureUrl;

        public TallenorTextureRefData(string pTextureUrl)
        {
            mTextureUrl = pTextureUrl;
        }

        public string TextureUrl
        {
            get { return mTextureUrl; }
        }
    }
}
