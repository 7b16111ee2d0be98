using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the Ticks and the action queue on the main thread. It makes its own runner object when
/// something is first scheduled; when that object is destroyed, the Ticks and queued actions of the
/// old run are dropped and the next use starts afresh.
/// </summary>
public class TickManage : MonoBehaviour
{
    private static TickManage runner;
    private static List<Tick> ticks = new List<Tick>();
    private static Queue<System.Action> queue = new Queue<System.Action>();
    private static Tick deaultTick;
    /// <summary>
    /// How many actions at the front of the queue were queued before the frame of markTime.
    /// </summary>
    private static int readyNum;
    private static float markTime = -1;

    /// <summary>
    /// The shared Tick of the UI timers; it always plays.
    /// </summary>
    public static Tick DeaultTick
    {
        get
        {
            if (deaultTick == null)
            {
                deaultTick = new Tick(1, 10);
            }
            return deaultTick;
        }
    }

    /// <summary>
    /// Actions run in order on the main thread, each on a later frame than the one it was queued on.
    /// </summary>
    public static Queue<System.Action> queueAction
    {
        get
        {
            CheckRunner();
            MarkFrame();
            return queue;
        }
    }

    internal static void AddTick(Tick tick)
    {
        ticks.Add(tick);
    }

    internal static void RemoveTick(Tick tick)
    {
        ticks.Remove(tick);
    }

    internal static void CheckRunner()
    {
        if (runner == null)
        {
            GameObject go = new GameObject("TickManage");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<TickManage>();
        }
    }

    /// <summary>
    /// Once the frame time has moved on, everything queued so far is from an earlier frame.
    /// </summary>
    private static void MarkFrame()
    {
        if (markTime != Time.time)
        {
            markTime = Time.time;
            readyNum = queue.Count;
        }
    }

    private void Update()
    {
        MarkFrame();
        while (readyNum > 0 && queue.Count > 0)
        {
            readyNum--;
            queue.Dequeue()();
        }
        Tick[] nowTicks = ticks.ToArray();
        for (int i = 0; i < nowTicks.Length; i++)
        {
            nowTicks[i].Update(Time.deltaTime);
        }
    }

    private void OnDestroy()
    {
        if (!ReferenceEquals(runner, this))
            return;
        runner = null;
        ticks.Clear();
        queue.Clear();
        deaultTick = null;
        readyNum = 0;
        markTime = -1;
    }
}
