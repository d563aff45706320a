/*
 * Requests a texture through the download manager and, on success, wraps it in a sprite pivoted at
 * its center at 1000 pixels per unit, then raises onImageLoaded with true; an error raises it with
 * false.
 */
namespace Zenderia
{
    using DownLord;
    using UnityEngine;

    public class ImageAsset : ILoadingListener<Texture2D>
    {
        public delegate void ImageLoadEvent(ImageAsset image, bool success);
        
        public event ImageLoadEvent onImageLoaded;

        /// <summary>
        /// Null until OnDone runs and again after OnLoaderDestroy.
        /// </summary>
        public Sprite loadedSprite { get; private set; }

        public Vector2 dimensions { get; private set; }
        
        public void Load(string url, bool generateMipmaps = false)
        {
            DownloadManager.Instance.LoadTexture(url, this, generateMipmaps);
        }

#region LoadingListener implementation
        public void OnProgressUpdate(float progress) { }
        public void OnDone(UnityEngine.Object result)
        {
            OnDone((Texture2D)result);
        }
        public void OnDone(Texture2D texture)
        {
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            dimensions = new Vector2(texture.width, texture.height);
            Vector2 middle = new Vector2(0.5f, 0.5f);
            // At 1000 pixels per unit a 500x250 texture yields a sprite 0.5 by 0.25 units.
            float pixelPerUnit = 1000f;
            loadedSprite = Sprite.Create(texture, rect, middle, pixelPerUnit);
            if (onImageLoaded != null)
                onImageLoaded(this, true);
        }
        public void OnError()
        {
            // Subscribers get the same event with false, and loadedSprite keeps whatever it held.
            if (onImageLoaded != null)
                onImageLoaded(this, false);
        }
        /// <summary>
        /// The sprite made on load is destroyed; the texture belongs to the download.
        /// </summary>
        public virtual void OnLoaderDestroy()
        {
            if (loadedSprite != null) Object.Destroy(loadedSprite);
            loadedSprite = null;
        }
#endregion

    }
}
