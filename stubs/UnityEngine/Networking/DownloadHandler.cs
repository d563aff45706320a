// Stand-in for Unity's download handlers: the received bytes, and the texture or asset bundle made from them on first read.
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal DownloadHandler() { }

        public byte[] data { get; internal set; }

        public virtual void Dispose() => data = null;
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D made;
        bool decoded;

        // null when the bytes are no image
        public Texture2D texture
        {
            get
            {
                if (!decoded && data != null)
                {
                    decoded = true;
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(data)) made = t;
                }
                return made;
            }
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle made;
        bool decoded;

        // null when the bytes are no bundle
        public AssetBundle assetBundle
        {
            get
            {
                if (!decoded && data != null)
                {
                    decoded = true;
                    made = AssetBundle.LoadFromMemory(data);
                }
                return made;
            }
        }
    }
}
