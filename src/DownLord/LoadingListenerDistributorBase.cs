/*
 * Holds the listener list shared by typed distributors; userCount, computed by subclasses, is what
 * the manager reads to decide whether a download still has users.
 */
namespace DownLord
{
    using UnityEngine;
    using System.Collections.Generic;

    public abstract class LoadingListenerDistributorBase
    {
        protected List<ILoadingListenerBase> listeners = new List<ILoadingListenerBase>();

        public abstract int userCount
        {
            get;
        }

        public void Add(ILoadingListenerBase listener)
        {
            listeners.Add(listener);
        }
    }

}
