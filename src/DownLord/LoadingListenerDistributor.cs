/*
 * Fans each loading event out to every registered listener, so one download can serve many
 * requesters, and is itself a listener, so a download reports to it as to one. Listeners whose
 * Unity object has been destroyed are removed while an event goes out.
 */
namespace DownLord
{
    using UnityEngine;

    public class LoadingListenerDistributor<InType> : LoadingListenerDistributorBase, ILoadingListener<InType> where InType : UnityEngine.Object
    {
        /// <summary>
        /// Includes destroyed listeners that no event has pruned yet.
        /// </summary>
        public override int userCount
        {
            get { return listeners.Count; }
        }

        public virtual void Add(ILoadingListener<InType> listener)
        {
            listeners.Add(listener);
        }

        public void Execute(EventFunction functor)
        {
            // Backward order to avoid problems with shifting indexing or deleted items
            for(int i=listeners.Count-1; i>=0; i--)
            {
                ILoadingListenerBase listener = listeners[i];
                // Check if the loader has been destroyed (deleted by a component)
                if(listener is UnityEngine.Object && (listener as UnityEngine.Object) == null || listener == null)
                {
                    listeners.RemoveAt(i);
                }
                else
                {
                    functor(listener);
                }
            }
        }
        public delegate void EventFunction(ILoadingListenerBase handler);

#region LoadingListener implementation
        public void OnProgressUpdate(float progress) {
            Execute((x) => x.OnProgressUpdate(progress));
        }
        /// <summary>
        /// A result of another type makes this cast throw InvalidCastException.
        /// </summary>
        public void OnDone(UnityEngine.Object result)
        {
            OnDone((InType)result);
        }
        public virtual void OnDone(InType result) {
            Execute((x => x.OnDone(result)));
        }
        public void OnLoaderDestroy()
        {
            Execute((x) => x.OnLoaderDestroy());
        }
        public void OnError()
        {
            Execute((x) => x.OnError());
        }
#endregion
    }


}
