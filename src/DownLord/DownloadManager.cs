/*
 * Runs every download through one persistent scheduler. A load request for a URL either joins the
 * download already stored for that URL or creates one, stores it and queues it. The scheduler
 * coroutine started in Start takes queued downloads one at a time and runs each Load as its own
 * coroutine, at most 100 at once. Setting memoryShortage makes the scheduler empty the queue and
 * put those downloads back to New until a later request re-queues them. ClearUnused frees
 * downloads without users, except those marked to keep.
 */
namespace DownLord
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// This singleton handles all kinds of downloads
    /// </summary>
    [AddComponentMenu("")]
    public class DownloadManager : MonoBehaviour
    {
        /// <summary>
        /// Cap on Load coroutines running at once; the scheduler waits while activeDownloadCount
        /// has reached it.
        /// </summary>
        private const int MAX_ACTIVE_DOWNLOADS = 100;
        private const string ERROR_MSG_DL_TYPE_MISMATCH = "Download type mismatch!";

        private static DownloadManager instance = null;
        
        /// <summary>
        /// One download per URL: later requests for the same URL add their listener to the stored
        /// download instead of fetching again. Entries stay until Clear or ClearUnused removes
        /// them.
        /// </summary>
        private Dictionary<string, DownloadBase> downloads = new Dictionary<string, DownloadBase>();
        private Queue<DownloadBase> queue = new Queue<DownloadBase>();

        /// <summary>
        /// Raised when the scheduler starts a LoadRoutine and lowered when that Load coroutine
        /// ends.
        /// </summary>
        private int activeDownloadCount;

        public static DownloadManager Instance
        {
            get
            {
                // Created on first access on a new GameObject kept across scene loads; Unity then
                // calls Start on the component, which launches the scheduler.
                if(instance == null)
                {
                    GameObject gbj = new GameObject();
                    DontDestroyOnLoad(gbj);
                    instance = gbj.AddComponent<DownloadManager>();
                    gbj.name = "DownLord";
                }
                return instance;
            }
        }
        public static bool exists
        {
            get { return instance != null; }
        }
        public bool memoryShortage
        {
            get; set;
        }

        /// <summary>
        /// Created by the first MarkKeepInMemory; while null, ClearUnused frees every download
        /// without users.
        /// </summary>
        private HashSet<DownloadBase> keepInMemory;

        void Start()
        {
            this.StartCoroutine(DownloadScheduler());
        }
        void Update()
        {
            if(Input.GetKeyDown(KeyCode.D))
            {
                StringBuilder sb = new StringBuilder("DownloadManager data:\n");
                foreach(DownloadBase download in downloads.Values)
                {
                    sb.AppendLine(download.ToString());
                }
            }
        }

        void OnDestroy()
        {
            Clear();
        }
        private IEnumerator DownloadScheduler()
        {
            while(true)
            {
                // Queued downloads are taken out and set back to New, so none of them starts; a
                // later load request for the same URL puts it back in the queue through
                // CheckReEnqueue.
                if(this.memoryShortage)
                {
                    // Dequeue all
                    while(queue.Count > 0)
                    {
                        DownloadBase download = queue.Dequeue();
                        if(download != null)
                            download.Dequeued();
                    }
                    queue.Clear();
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    // Polls every half second until something is queued and a slot is free, e.g.
                    // with 100 loads running a queued entry waits until one of them ends.
                    while(queue.Count < 1 || activeDownloadCount >= MAX_ACTIVE_DOWNLOADS)
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                    
                    DownloadBase download = queue.Dequeue();
                    if(download != null)
                    {
                        // Only a download still Enqueued is started; anything else is logged and
                        // takes no slot.
                        if (download.state == DownloadBase.State.Enqueued)
                        {
                            activeDownloadCount++;
                            this.StartCoroutine(LoadRoutine(download));    
                        }
                        else
                        {
                            Debug.LogError(string.Format("Will not load {0}", download));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lowers the active count once the Load coroutine has run to its end, which frees a slot
        /// for the scheduler.
        /// </summary>
        private IEnumerator LoadRoutine(DownloadBase download)
        {
            yield return this.StartCoroutine(download.Load());
            activeDownloadCount--;
        }
        
        /// <summary>
        /// A known URL of the same type gets the listener added to its distributor; a known URL of
        /// another download type fails the listener at once; an unknown URL gets a new download
        /// that is stored and queued.
        /// </summary>
        public void LoadAssetBundle<T>(string url, AssetLoader<T> listener) where T : Object
        {
            DownloadBase download;
            if (downloads.TryGetValue(url, out download))
            {
                if (download is AssetBundleDownload)
                {
                    AssetBundleDownload dl = download as AssetBundleDownload;
                    dl.distributor.Add(listener);
                    // The distributor hands a loaded bundle to the late listener; a failed
                    // download tells it here.
                    if (dl.state == DownloadBase.State.Error)
                    {
                        listener.OnError();
                    }
                    // Re-queues a download the scheduler set back to New during memory shortage,
                    // so the new listener can still get a result.
                    CheckReEnqueue(download);
                }
                else
                {
                    Debug.LogError(ERROR_MSG_DL_TYPE_MISMATCH);
                    listener.OnError();
                }
            }
            else
            {
                download = new AssetBundleDownload(url, listener);
                downloads[url] = download;

                queue.Enqueue(download);
                download.Enqueued();
            }
        }

        /// <summary>
        /// Same flow as LoadAssetBundle. generateMipmaps is only used when the download is created,
        /// so a later request for the same URL keeps the first request's setting.
        /// </summary>
        public void LoadTexture(string url, ILoadingListener<Texture2D> listener, bool generateMipmaps = false)
        {
            DownloadBase download;
            if (downloads.TryGetValue(url, out download))
            {
                if (download is TextureDownload)
                {
                    TextureDownload dl = download as TextureDownload;
                    dl.distributor.Add(listener);
                    if (dl.state == DownloadBase.State.Error)
                    {
                        listener.OnError();
                    }
                    CheckReEnqueue(download);
                }
                else
                {
                    Debug.LogError(ERROR_MSG_DL_TYPE_MISMATCH);
                    listener.OnError();
                }
            }
            else
            {
                download = new TextureDownload(url, listener, generateMipmaps);
                downloads[url] = download;

                queue.Enqueue(download);
                download.Enqueued();
            }
        }

        private void CheckReEnqueue(DownloadBase download)
        {
            // The Contains check keeps a download from being queued twice. During memory shortage
            // the scheduler drops it again and tells its listeners of the error.
            if(download.state == DownloadBase.State.New && !queue.Contains(download))
            {
                queue.Enqueue(download);
                download.Enqueued();
            }
        }

        /// <summary>
        /// Also called from OnDestroy; destroys each stored download and drops both the dictionary
        /// and the queue.
        /// </summary>
        public void Clear()
        {
            foreach(var o in downloads.Values)
            {
                o.Destroy();
            }
            downloads.Clear();
            queue.Clear();
        }
        /// <summary>
        /// Keys are gathered first and removed after the loop, since a Dictionary cannot change
        /// while it is enumerated. A download is freed when its userCount is below one and it is
        /// not in keepInMemory.
        /// </summary>
        public void ClearUnused()
        {
            List<string> removables = new List<string>();
            foreach(KeyValuePair<string, DownloadBase> pair in downloads)
            {
                if(pair.Value.userCount < 1)
                {
                    if(keepInMemory == null || !keepInMemory.Contains(pair.Value))
                    {
                        pair.Value.Destroy();
                        removables.Add(pair.Key);
                    }
                }
            }
            for(int i=0; i<removables.Count; i++)
            {
                downloads.Remove(removables[i]);
            }
        }

        /// <summary>
        /// Does nothing for a URL with no stored download, so it must follow the load request.
        /// Marks are held by reference and only ClearKeepInMemory removes them.
        /// </summary>
        public void MarkKeepInMemory(string url)
        {
            DownloadBase download;
            if(downloads.TryGetValue(url, out download))
            {
                if(keepInMemory == null)
                    keepInMemory = new HashSet<DownloadBase>();
                keepInMemory.Add(download);
            }
        }
        public void ClearKeepInMemory()
        {
            if(keepInMemory != null)
            {
                keepInMemory.Clear();
            }
        }


    }
}
