/*
 * Downloads content with UnityWebRequest and hands the result to listener objects through a
 * distributor. A Download moves its State from New to Loading in its Load coroutine, then to
 * Loaded or Error, and to Destroyed when Destroy runs. Listeners added after the outcome is known
 * get it replayed at once. AssetBundleDownload specializes this for asset bundles. AssetLoader
 * subclasses register with DownloadManager for a bundle and, once it arrives, run their own
 * LoadAsset coroutine to pull an asset out of it.
 */
using System;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine;

namespace DownLord
{
    public abstract class AssetLoader<T> : AssetLoaderBase where T : UnityEngine.Object
    {
        protected T asset;

        public AssetLoader(string url, ILoadingListener<T> listener)
        {
            Add(listener);
            // The first listener is added before this loader registers itself with DownloadManager
            // for the bundle at url.
            DownloadManager.Instance.LoadAssetBundle<T>(url, this);
        }

        protected void OnAssetLoaded(T asset)
        {
            // Notifies the registered listeners through Execute, with a callback that passes the
            // loaded asset to each listener's OnDone.
            Execute(x =>
            {
                x.OnDone(asset);
            });
        }
    }

    public class AssetBundleLoader : LoaderDistributorBase<AssetBundle>
    {
        public AssetBundleLoader(ILoadingListener<AssetBundle> firstLoader)
        {
            Add(firstLoader);
        }
    }

    public class AssetBundleDownload : Download<AssetBundle>
    {
        public AssetBundleDownload(string url, ILoadingListener<AssetBundle> firstAssetLoader)
            : base(url)
        {
            distributor = new AssetBundleLoader(firstAssetLoader);
        }

        public void AddAssetBundleListener<Type>(AssetLoader<AssetBundle> listener) where Type : UnityEngine.Object
        {
            if (distributor != null)
            {
                distributor.Add(listener);
            }
            else
            {
                Debug.LogError("Cannot add listener to single listener download.");
            }
        }

        protected override UnityWebRequest GetUnityWebRequest(string url)
        {
            return UnityWebRequest.GetAssetBundle(url);
        }

        protected override void AssignLoadee(DownloadHandler downloadHandler, UnityWebRequest webRequest)
        {
            // A null bundle here is reported by Load as a parse error.
            loadee = (downloadHandler as DownloadHandlerAssetBundle).assetBundle;
        }

        public override void Destroy()
        {
            if (loadee != null)
            {
                // Unload(true) also destroys objects already loaded from the bundle.
                loadee.Unload(true);
            }
            base.Destroy();
        }
    }

    public abstract class AssetLoaderBase : LoadingListenerDistributor<AssetBundle>
    {
        public override void OnDone(AssetBundle assetBundle)
        {
            // The asset is extracted in a coroutine started through DownloadManager, not inside
            // this callback.
            DownloadManager.Instance.StartCoroutine(LoadAsset(assetBundle));
        }

        protected abstract IEnumerator LoadAsset(AssetBundle assetBundle);
    }

    public abstract class Download<T> : DownloadBase where T : UnityEngine.Object
    {
        protected T loadee;
        public LoadingListenerDistributor<T> distributor { get; protected set; }

        public override int userCount
        {
            // Without a distributor there are no users.
            get { return distributor == null ? 0 : distributor.userCount; }
        }

        protected Download(string url)
        {
            this.url = url;
            state = State.New;
        }

        public Download(string url, LoadingListenerDistributor<T> listener) : this(url)
        {
            distributor = listener;
        }

        public void AddListener(ILoadingListener<T> listener)
        {
            if (distributor != null)
            {
                distributor.Add(listener);
            }
            else
            {
                Debug.LogError("Cannot add listener to single listener download.");
            }

            // A late listener is told the outcome at once. In New or Loading it gets nothing here
            // and waits for Load to notify the distributor.
            switch (state)
            {
                case State.Destroyed:
                    listener.OnLoaderDestroy();
                    break;

                case State.Error:
                    listener.OnError();
                    break;

                case State.Loaded:
                    listener.OnDone(loadee);
                    break;
            }
        }

        public override IEnumerator Load()
        {
            state = State.Loading;
            UnityWebRequest webRequest = GetUnityWebRequest(url);
            DownloadHandler downloadHandler = webRequest.downloadHandler;
            AsyncOperation webRequestOperation = webRequest.Send();
            // Suspends the coroutine until the request completes.
            yield return webRequestOperation;

            if (webRequest.isNetworkError)
            {
                state = State.Error;
                Debug.LogError(string.Format("{0} ERROR: {1}", this, webRequest.error));
            }

            // A download destroyed meanwhile takes nothing from its request.
            if (state == State.Loading)
            {
                AssignLoadee(downloadHandler, webRequest);

                if (loadee == null)
                {
                    Debug.LogErrorFormat("{0} ERROR: Parsing content failed!", this);
                    state = State.Error;
                }
                else
                {
                    distributor.OnProgressUpdate(1);
                    state = State.Loaded;
                    distributor.OnDone(loadee);
                }
            }
            else
            {
                // Reached on a network error or after Destroy; the request is aborted before
                // disposal.
                webRequest.Abort();
            }

            webRequest.Dispose();
            downloadHandler.Dispose();

            // Network and parse errors reach listeners once, after the request is disposed. A
            // download destroyed during loading was already reported by Destroy and is now
            // Destroyed, so it is not reported again.
            if (state == State.Error)
            {
                distributor.OnError();
            }
        }

        protected virtual UnityWebRequest GetUnityWebRequest(string url)
        {
            return UnityWebRequest.Get(url);
        }

        protected abstract void AssignLoadee(DownloadHandler downloadHandler, UnityWebRequest webRequest);

        public override void Destroy()
        {
            loadee = null;

            // Destroying an unfinished download reports an error to its listeners; only a Loaded
            // download notifies them of destruction.
            if (state <= State.Loading)
            {
                // The comparison above relies on the declaration order of State's members.
                state = State.Error;
                distributor.OnError();
            }
            else if (state == State.Loaded)
            {
                distributor.OnLoaderDestroy();
            }
            state = State.Destroyed;
        }

        public override void Dequeued()
        {
            base.Dequeued();
            // After the base handling, listeners are told the download failed.
            distributor.OnError();
        }

        public override string ToString()
        {
            // The arguments are indexed so that state prints before url.
            return string.Format("[Download: state={1} url={0}]", url, state);
        }
    }
}
