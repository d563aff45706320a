// Stands for Unity's coroutine runner and its yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    /// <summary>
    /// Resumed once per frame after Update (null, 0 and unknown values: the next frame; WaitForSeconds: game time;
    /// AsyncOperation: isDone; Coroutine or IEnumerator: when it ends), or after LateUpdate for WaitForEndOfFrame.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();
        IEnumerator m_Routine;
        MonoBehaviour m_Owner;
        Coroutine m_Waiter;
        object m_Wait;
        float m_Until;
        int m_Frame;
        internal bool m_Done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Running.Add(c);
            c.Step();
            return c;
        }

        /// <summary>Advances to the next yield; at the end, a coroutine waiting on this one resumes at once.</summary>
        void Step()
        {
            m_Frame = Time.frameCount;
            try
            {
                if (m_Routine.MoveNext())
                {
                    m_Wait = m_Routine.Current;
                    if (m_Wait is IEnumerator nested) m_Wait = Start(m_Owner, nested);
                    if (m_Wait is Coroutine c) c.m_Waiter = this;
                    else if (m_Wait is WaitForSeconds w) m_Until = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            Finish();
            if (m_Waiter is { m_Done: false } waiter && waiter.m_Wait == this) waiter.Step();
        }

        internal void Finish()
        {
            m_Done = true;
            m_Routine = null;
        }

        bool Ready(bool endOfFrame)
        {
            if (m_Done) return false;
            if (m_Wait is WaitForEndOfFrame || endOfFrame) return m_Wait is WaitForEndOfFrame && endOfFrame;
            if (m_Frame == Time.frameCount) return false;
            return m_Wait switch
            {
                WaitForSeconds => Time.time + 1e-4f >= m_Until,
                AsyncOperation op => op.isDone,
                Coroutine c => c.m_Done,
                _ => true,
            };
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (var c in s_Running.ToArray())
                if (c.Ready(endOfFrame)) c.Step();
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_Running)
                if (c.m_Owner == (object)owner) c.Finish();
        }
    }
}
