/*
 * Times a block of code: construction records the start ticks, and Dispose logs the message with
 * the elapsed milliseconds, which suits a using block.
 */
using System;
using UnityEngine;

public class StopWatch : IDisposable
{
    public string Message;
    public long StartTime;

    public StopWatch(string message)
    {
        Message = message;
        StartTime = DateTime.Now.Ticks;
    }

    public void Dispose()
    {
        long delta = DateTime.Now.Ticks - StartTime;
        double ms = new TimeSpan(delta).TotalMilliseconds;
        GameLog.info(Message + " : " + ms + "ms");
    }
}
