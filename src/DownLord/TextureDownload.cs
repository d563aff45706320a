/*
 * Fetches an image with UnityWebRequestTexture and turns it into a non-readable Texture2D, rebuilt
 * with mipmaps when asked, which the TextureLoaderDistributor hands to every listener of the URL.
 * The texture belongs to the download and is destroyed with it.
 */
namespace DownLord
{
    using System;
    using UnityEngine;

    public class TextureDownload : Download<Texture2D>
    {
        public bool generateMipmaps
        {
            get; protected set;
        }

        public TextureDownload(string url, ILoadingListener<Texture2D> firstLoader, bool generateMipmaps = false) : base(url)
        {
            this.url = url;
            // The first requester becomes the distributor's first listener.
            distributor = new TextureLoaderDistributor(firstLoader);
            this.generateMipmaps = generateMipmaps;
        }

        public void AddTextureListener(ILoadingListener<Texture2D> listener)
        {
            if(distributor != null)
            {
                distributor.Add(listener);
            }
            else
            {
                Debug.LogError("Cannot add listener to single listener download.");
            }
        }

        protected override UnityEngine.Networking.UnityWebRequest GetUnityWebRequest(string url)
        {
            // The second argument asks for a non-readable texture only when no mipmaps are wanted,
            // because the mipmap path below reads the pixels with GetPixels.
            return UnityEngine.Networking.UnityWebRequestTexture.GetTexture(url, !generateMipmaps);
        }
        protected override void AssignLoadee(UnityEngine.Networking.DownloadHandler downloadHandler, UnityEngine.Networking.UnityWebRequest webRequest)
        {
            Texture2D texture = (downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture;
            // On a parse failure loadee ends up null.
            if (texture == null)
            {
                Debug.LogError("Cannot parse texture");
            }
            else
            {
                if(generateMipmaps)
                {
                    // The length parameter of Texture2D constructor do not take into account mip maps
                    //  see: https://forum.unity.com/threads/generatemipmaps-on-a-non-readable-texture2d.128153/
                    // The texture must be reallocated
                    Texture2D tmp = texture;
                    // A copy with a full mip chain is made, e.g. a 512x512 source gets levels down
                    // to 1x1, filled from the source pixels before the source is destroyed.
                    texture = new Texture2D(tmp.width, tmp.height, tmp.format, true);
                    texture.anisoLevel = 1;
                    texture.filterMode = FilterMode.Trilinear;
                    texture.SetPixels(tmp.GetPixels());
                    UnityEngine.Object.Destroy(tmp);
                    // Mipmaps are generated due to the second parameter (true)
                    texture.Apply(generateMipmaps);
                }

                // The second argument frees the CPU copy of the pixels, so they cannot be read
                // from script afterwards.
                texture.Apply(false, true); // make it unreadable
            }
            loadee = texture;
        }

        public override void Destroy()
        {
            if (loadee != null)
            {
                UnityEngine.Object.Destroy(loadee);
            }
            base.Destroy();
        }
    }
}
