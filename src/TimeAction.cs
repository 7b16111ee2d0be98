using UnityEngine.Events;

/// <summary>
/// Handle of one timed call on a Tick, as returned by Invoke and InvokeLoop.
/// </summary>
public class TimeAction
{
    internal UnityAction<object> callBack;
    /// <summary>
    /// When it is next due, in ms on its Tick's clock.
    /// </summary>
    internal double time;
    /// <summary>
    /// Period in ms of a loop; 0 for a single call.
    /// </summary>
    internal int loopTime;
}
