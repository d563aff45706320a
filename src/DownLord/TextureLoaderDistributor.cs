/*
 * Texture distributor seeded with the first requester, which gets the loaded texture like later
 * listeners.
 */
namespace DownLord
{
    using UnityEngine;

    public class TextureLoaderDistributor : LoaderDistributorBase<Texture2D>
    {
        public TextureLoaderDistributor(ILoadingListener<Texture2D> firstLoader)
        {
            this.Add(firstLoader);
        }
    }
}
