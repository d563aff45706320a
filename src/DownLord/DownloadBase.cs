/*
 * Defines the shared shape of a download that the manager queues: a state moved between New and
 * Enqueued by Enqueued and Dequeued, a listener distributor, a user count and a Load coroutine.
 */
namespace DownLord
{
    using UnityEngine;
    using System.Collections;

    public abstract class DownloadBase
    {
        protected string url;

        public abstract int userCount { get; }
        public virtual LoadingListenerDistributorBase distributor { get; protected set; }

        /// <summary>
        /// Starts as New, the enum's zero value, since nothing here assigns it earlier.
        /// </summary>
        public DownloadBase.State state { get; protected set; }

        public abstract IEnumerator Load();
        public void Enqueued()
        {
            this.state = State.Enqueued;
        }
        public virtual void Dequeued()
        {
            this.state = State.New;
        }
        public abstract void Destroy();

        public enum State : sbyte
        {
            New = 0,
            Enqueued,
            Loading,
            Loaded,
            Destroyed,
            Error
        }
    }
}
