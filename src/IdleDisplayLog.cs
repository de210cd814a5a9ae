/*
 * Queues timed actions for display: Add and Interval append to the end, Insert places an item at a
 * given index, and Pop takes items from the front in order. Each item carries a wait time, an
 * action and a character state.
 */
using System.Collections.Generic;
using UnityEngine;

//////用于展示连续行动的类
public class IdleDisplayLog
{
    public List<IdleLogItem> list = new List<IdleLogItem>();

    public int Count
    {
        get { return list.Count; }
    }

    public void Add(float time, System.Action a, EIdleCharaState state = EIdleCharaState.Normal)
    {
        list.Add(new IdleLogItem() { pretime = time, action = a, charaState = state });
    }

    public void Insert(float time, System.Action a, int index = 0, EIdleCharaState state = EIdleCharaState.Normal)
    {
        list.Insert(index, new IdleLogItem() { pretime = time, action = a, charaState = state });
    }

    /// <summary>
    /// Pop returns this one shared item whenever the queue is empty, so callers get a zero wait and
    /// an action that does nothing instead of an exception.
    /// </summary>
    private IdleLogItem emtpyLog = new IdleLogItem() { pretime = 0, action = () => { } };

    public IdleLogItem Pop()
    {
        if (Count == 0)
        {
            return emtpyLog;
        }

        IdleLogItem rst = list[0];
        list.RemoveAt(0);
        return rst;
    }

    public void Interval(float time)
    {
        list.Add(new IdleLogItem() { pretime = time, action = () => { }, charaState = EIdleCharaState.Normal });
    }
}
