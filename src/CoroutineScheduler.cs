/*
 * Runs IEnumerator fibers cooperatively on one engine coroutine, stepping one fiber at a time
 * until a per-frame deadline passes. A fiber started from inside a running fiber is pushed on top
 * of it through superRoutine and runs to completion before its parent resumes. Fibers started from
 * outside are queued. A fiber that yields RoutineStatus.Waiting is parked in waitingRoutines while
 * other queued work runs, and parked fibers rejoin the rotation after the next frame. The
 * deadline, and the number of frames sat out between working frames, are retuned from the camera's
 * movement and the frame time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One scheduled fiber. superRoutine links a nested fiber to the fiber it interrupted. The
/// scheduler sets finished when the fiber ends, throws or is null.
/// </summary>
public class CoroutineNode
{
    public IEnumerator fiber;
    public bool finished;
    public CoroutineNode superRoutine;

    public CoroutineNode(IEnumerator _fiber, CoroutineNode super = null)
    {
        fiber = _fiber;
        finished = false;
        superRoutine = super;
    }
}

public class CoroutineScheduler : MonoBehaviour
{
    private static CoroutineScheduler instance = null;
    public enum RoutineStatus { StillBusy, Waiting }

    public const float IDLE_WAIT_TIME = 0.5f;
    private const float TARGET_FRAME_RATE = 30;
    private const float MIN_FRAME_RATE = 5;
    public const int MAX_SKIP_FRAMES = 10;

    /// <summary>
    /// The fiber being stepped now; null when there is nothing to run.
    /// </summary>
    CoroutineNode client = null;
    Queue<CoroutineNode> queue = new Queue<CoroutineNode>();
    Queue<CoroutineNode> waitingRoutines = new Queue<CoroutineNode>();
    /// <summary>
    /// True only while a fiber's MoveNext is executing, which is how StartCoroutine tells a nested
    /// start from an outside one.
    /// </summary>
    bool running = false;
    float targetFrameTime = 1f/TARGET_FRAME_RATE;
    /// <summary>
    /// 1 / 5f = 0.2; it serves as the lower end of the budget interpolation below, not as a time.
    /// </summary>
    float maxFrameTime = 1 / MIN_FRAME_RATE;
    /// <summary>
    /// Counts frames sat out after the deadline has passed; it is reset whenever a step is allowed.
    /// </summary>
    int skippedFramesCount;
    int maxSkipFrames = MAX_SKIP_FRAMES;
    MainCamera mainCamera;

    /// <summary>
    /// On first access, creates the scheduler on a new GameObject that is kept across scene loads;
    /// adding the component runs Awake, which starts the main loop.
    /// </summary>
    public static CoroutineScheduler Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject cRSGO = new GameObject("CoroutineScheduler");
                DontDestroyOnLoad(cRSGO);
                instance = cRSGO.AddComponent<CoroutineScheduler>();
            }
            return instance;
        }
    }

    void Awake()
    {
        // The engine's StartCoroutine: this class's own one would only queue the main loop as a fiber.
        base.StartCoroutine(CoroutineSchedulerMainLoop());
    }

    IEnumerator CoroutineSchedulerMainLoop()
    {
        int taskCount = 0;
        float deadLine = float.MaxValue;
        while (true)
        {
            // A step runs while the deadline has not passed. Once it has, the loop sits out frames
            // until skippedFramesCount reaches maxSkipFrames, because the deadline is only renewed
            // when a frame's first step is taken.
            if (Time.realtimeSinceStartup <= deadLine || skippedFramesCount >= maxSkipFrames)
            {
                skippedFramesCount = 0;

                // find next routine to execute
                if (client != null)
                {
                    if (client.finished)
                    {
                        // A finished nested fiber hands control back to the fiber it interrupted
                        // before any queued fiber gets a turn.
                        if (client.superRoutine != null)
                        {
                            client = client.superRoutine;
                        }
                        else if (queue.Count > 0)
                        {
                            client = queue.Dequeue();
                        }
                        else
                        {
                            client = null;
                        }
                    }
                }

                if (client != null)
                {
                    // The budget is computed once, at the first step of each working frame.
                    if(taskCount == 0)
                    {
                        if (MainCamera.exists)
                        {
                            if(mainCamera == null)
                            {
                                mainCamera = MainCamera.Instance;
                            }

                            // A frame slower than 1/30 s counts as full momentum. With a still
                            // camera (0): maxSkipFrames = ceil(max(2, 0)) = 2, Lerp gives 0.2, and
                            // the budget is 1/(30*0.2) ≈ 0.167 s. With full momentum (1): 10
                            // frames are sat out and the budget is 1/30 ≈ 0.033 s.
                            float idleMomentum = Time.deltaTime > 1f / TARGET_FRAME_RATE ? 1 : mainCamera.cameraMovement;

                            maxSkipFrames = Mathf.CeilToInt(Mathf.Max(2, MAX_SKIP_FRAMES * idleMomentum));
                            idleMomentum = Mathf.Lerp(maxFrameTime, 1, idleMomentum);
                            targetFrameTime = 1f / (TARGET_FRAME_RATE * idleMomentum);
                        }
                        else
                        {
                            maxSkipFrames = MAX_SKIP_FRAMES;
                            targetFrameTime = 1f/TARGET_FRAME_RATE;
                        }
                        deadLine = Time.realtimeSinceStartup + targetFrameTime;
                    }

                    taskCount++;
                    // update routine
                    bool shouldWait = UpdateCoroutine(client);
                    // With nothing else queued, a waiting fiber stays current and is stepped again
                    // within the same frame.
                    if (shouldWait && queue.Count > 0)
                    {
                        waitingRoutines.Enqueue(client);
                        client = queue.Dequeue();
                    }
                }
                else      // there is nothing more to do
                {
                    // Parked fibers resume only after a frame has passed; with none parked, the
                    // loop idles for IDLE_WAIT_TIME before looking for new work.
                    if(waitingRoutines.Count > 0)
                    {
                        yield return null;
                        ClearWaitingQueue();
                    }
                    else
                    {
                        yield return new WaitForSeconds(IDLE_WAIT_TIME);
                    }
                    // Resetting the deadline lets the next fiber start at once, without sitting
                    // out frames.
                    deadLine = float.MaxValue;
                    taskCount = 0;
                }
            }
            else
            {
                //if no task was processed in this frame, add one to the count
                if(taskCount < 1)
                {
                    skippedFramesCount++;
                }
                // Frames counted above move toward maxSkipFrames, which forces a step despite the
                // stale deadline.
                yield return 0;
                // Parked fibers become runnable again with each new frame.
                ClearWaitingQueue();

                taskCount = 0;
            }
        }
    }

    /// <summary>
    /// Puts parked fibers back: the first becomes current if nothing is, and the rest go behind the
    /// fibers already queued, in parking order.
    /// </summary>
    void ClearWaitingQueue()
    {
        int count = waitingRoutines.Count;
        if (count > 0)
        {
            if (client == null)
            {
                client = waitingRoutines.Dequeue();
                count--;
            }

            for (; count > 0; count--)
            {
                queue.Enqueue(waitingRoutines.Dequeue());
            }
        }
    }

    /// <summary>
    /// Starts a fiber within the CoroutineScheduler.
    /// </summary>
    /// <returns>The task that was started within the scheduler.</returns>
    /// <param name="fiber">Fiber.</param>
    public CoroutineNode StartCoroutine(IEnumerator fiber)
    {
        CoroutineNode newtask = new CoroutineNode(fiber);

        // Called from inside a running fiber, the new fiber interrupts it and runs first. Called
        // from outside, or while the current fiber is finished, it waits in the queue. With no
        // current fiber, it becomes current and runs on the loop's next step.
        if (client != null)
        {
            if (!client.finished && running)
            {
                newtask.superRoutine = client;
                client = newtask;
            }
            else
            {
                queue.Enqueue(newtask);
            }
        }
        else
        {
            client = newtask;
        }
        // Callers can poll the returned node's finished flag.
        return newtask;
    }

    /**
	 * Performs the next nonblocking step of the given task.
	 * @returns Returns true if the task is waiting, false if the task yielded with "RoutineStatus.StillBusy" or finished execution.
	 */
    bool UpdateCoroutine(CoroutineNode coroutine)
    {
        // A null fiber counts as finished immediately.
        if (coroutine.fiber == null)
        {
            coroutine.finished = true;
            return false;
        }

        running = true;
        try
        {
            if (coroutine.fiber.MoveNext())
            {
                // Yielding null means StillBusy. Any other yielded value is unboxed as
                // RoutineStatus, and a value that cannot be unboxed throws and ends the fiber
                // through the catch below.
                RoutineStatus status = coroutine.fiber.Current == null ? RoutineStatus.StillBusy : (RoutineStatus)coroutine.fiber.Current;
                if (status == RoutineStatus.Waiting)
                {
                    running = false;
                    return true;
                }
            }
            else
            {
                coroutine.finished = true;
            }
        }
        catch (System.Exception _e)
        {
            // A throwing fiber is logged and marked finished, so it is never stepped again.
            Debug.LogException(_e);
            coroutine.finished = true;
        }
        finally
        {
            running = false;
        }
        return false;
    }

    /// <summary>
    /// Calls are compiled out unless DEBUG_SCHEDULER is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_SCHEDULER")]
    void Log(string message)
    {
        UnityEngine.Debug.Log(string.Format("CRS: {0}", message));
    }

    public bool busy
    {
        // True while anything is queued or parked, or while the current fiber is unfinished.
        get { return queue.Count > 0 || waitingRoutines.Count > 0 || (client != null && !client.finished); }
    }
}
