/*
 * Callback contract for a loader that reports progress, a finished result as a UnityEngine.Object,
 * failure, and its own destruction. The generic form adds an OnDone overload typed to a
 * UnityEngine.Object subtype.
 */
using System;
using UnityEngine.Events;
using DownLord;

namespace DownLord
{
    public interface ILoadingListenerBase
    {
        void OnProgressUpdate(float progress);

        void OnDone(UnityEngine.Object result);

        void OnError();

        void OnLoaderDestroy();
    }

    public interface ILoadingListener<InType>: ILoadingListenerBase where InType: UnityEngine.Object {
        void OnDone(InType result);
    }

}
