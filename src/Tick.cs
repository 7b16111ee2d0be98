using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Timer on the main thread. TickManage's runner moves its clock on by the frame time each frame
/// while it plays, and the calls that are due run then, in order of their time. A new Tick plays.
/// </summary>
public class Tick
{
    private int speed;
    private bool isPlay = true;
    private double now;
    private List<TimeAction> actions = new List<TimeAction>();

    /// <summary>
    /// The clock runs speed times as fast as game time. interval is the finest step in ms the
    /// caller needs; the clock moves once a frame, which already serves every caller.
    /// </summary>
    public Tick(int speed, int interval)
    {
        this.speed = speed;
        TickManage.AddTick(this);
    }

    /// <summary>
    /// Calls callBack once, delay ms from now on this clock.
    /// </summary>
    public TimeAction Invoke(UnityAction<object> callBack, int delay)
    {
        return AddAction(callBack, delay, 0);
    }

    /// <summary>
    /// Calls callBack delay ms from now, then every loopTime ms until cleared.
    /// </summary>
    public TimeAction InvokeLoop(UnityAction<object> callBack, int delay, int loopTime)
    {
        return AddAction(callBack, delay, loopTime);
    }

    /// <summary>
    /// Cancels action; null and actions already done are ignored.
    /// </summary>
    public void ClearInvoke(TimeAction action)
    {
        if (action != null)
            actions.Remove(action);
    }

    /// <summary>
    /// Resumes the clock.
    /// </summary>
    public void Play()
    {
        isPlay = true;
    }

    /// <summary>
    /// Freezes the clock: nothing runs and what is pending keeps its remaining time.
    /// </summary>
    public void Stop()
    {
        isPlay = false;
    }

    /// <summary>
    /// Stops for good and drops every pending call.
    /// </summary>
    public void Destroy()
    {
        isPlay = false;
        actions.Clear();
        TickManage.RemoveTick(this);
    }

    private TimeAction AddAction(UnityAction<object> callBack, int delay, int loopTime)
    {
        TickManage.CheckRunner();
        TimeAction action = new TimeAction
        {
            callBack = callBack,
            time = now + delay,
            loopTime = loopTime
        };
        actions.Add(action);
        return action;
    }

    /// <summary>
    /// Moves the clock on by deltaTime seconds and runs what is due. A loop behind by several
    /// periods runs that many times. Callbacks may add, clear, stop or play; a Stop ends the run.
    /// </summary>
    internal void Update(float deltaTime)
    {
        if (!isPlay)
            return;
        now += deltaTime * 1000d * speed;
        while (isPlay)
        {
            TimeAction next = null;
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i].time <= now && (next == null || actions[i].time < next.time))
                    next = actions[i];
            }
            if (next == null)
                break;
            if (next.loopTime > 0)
                next.time += next.loopTime;
            else
                actions.Remove(next);
            next.callBack(null);
        }
    }
}
