/*
 * Loads the first asset of a bundle, in the order GetAllAssetNames returns, as type T, and reports
 * the asset or an error to listeners through AssetLoader's methods.
 */
namespace DownLord
{
    using UnityEngine;
    using System.Collections;

    public class MainAssetLoader<T> : AssetLoader<T> where T : Object
    {
        public MainAssetLoader(string url, ILoadingListener<T> listener) : base(url, listener)
        {

        }

        protected override IEnumerator LoadAsset(AssetBundle assetBundle)
        {
        	string[] names = assetBundle.GetAllAssetNames();
            // An empty bundle makes names[0] throw IndexOutOfRangeException.
            AssetBundleRequest request = assetBundle.LoadAssetAsync<T>(names[0]);
            yield return request;


			asset = (T)request.asset;
            if (asset == null)
            {
                Debug.LogError("Couldn't load asset from bundle!");
                OnError();
            }
            else
            {
                // inform listeners about success
                OnAssetLoaded(asset);                
            }
        }
    }
}
