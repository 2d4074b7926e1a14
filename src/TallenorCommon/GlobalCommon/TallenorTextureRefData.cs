namespace TallenorCommon.GlobalCommon
{
    /// <summary>
    /// Refers to a texture by url: a resource name, or a local file behind the local-path header.
    /// </summary>
    public class TallenorTextureRefData
    {
        public TallenorTextureRefData(string pTextureUrl)
        {
            TextureUrl = pTextureUrl;
        }

        public string TextureUrl { get; private set; }
    }
}
