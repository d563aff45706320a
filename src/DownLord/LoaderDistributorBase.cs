namespace DownLord
{
    using UnityEngine;

    /// <summary>
    /// Remembers the finished asset, so listeners added after completion receive OnDone straight
    /// away.
    /// </summary>
    public abstract class LoaderDistributorBase<T> : LoadingListenerDistributor<T> where T : UnityEngine.Object
    {
        protected T loadee;

        public override void Add(ILoadingListener<T> listener)
        {
            listeners.Add(listener);
            // If there was already a result for the loading of the asset - then pass this object immediately to all new listeners.
            // Otherwise the listeners will receive the result when the asynchronous loader finishes the loading of the asset.
            if (loadee != null)
            {
                // Called synchronously inside Add, which can be from DownloadManager.LoadTexture.
                listener.OnDone(loadee);
            }
        }
        public override void OnDone(T loadee)
        {
            this.loadee = loadee;
            base.OnDone(loadee);
        }
    }
}
