/*
 * Tracks a countdown of Duration seconds against the projected server clock, with pausing and
 * optional evenly spaced ticks. Start stamps StartTime and clears the pause totals. Pause and
 * Resume must come in pairs so that each paused span is added to TotalTimePaused. TimeElapsed
 * subtracts both, and IsComplete, IsTick and PercentComplete are read from it. After handling each
 * tick, callers advance NextTick with UpdateNextTick.
 */
using System;
public class TickTimer
{
    public bool IsEnabled = false;
    public bool IsUsed = false;
    public double Duration = 0;  // num of seconds timer lasts
    public double StartTime = 0; // time when this timer was started (seconds)
    public double PauseTime = 0; // time when this timer was paused
    public double TotalTimePaused = 0;
    public int Ticks = 0;        // how many "tick" messages to report between complete/restart cycles
    public double NextTick = 0;  // when to send a tick to listeners

    public TickTimer() { }

    public void Start(bool randomizeStartTime=false) {		
        this.StartTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
		// A random offset of up to Duration seconds moves StartTime later, so the elapsed time
		// starts out negative.
		if(randomizeStartTime) this.StartTime += UnityEngine.Random.Range(0, (float)this.Duration);
		this.PauseTime = 0.0;
		this.TotalTimePaused = 0.0;
		if (this.Ticks > 0) {
            // The first tick falls at Duration/Ticks. For example, Duration 60 and Ticks 4 give
            // ticks at 15, 30, 45 and 60 seconds as UpdateNextTick is called.
            this.NextTick = 0.0;
            this.UpdateNextTick();
        }
    }

    public void Reset() {
        this.Start();
    }

    public void Pause() {		
        this.PauseTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
    }

    public void Resume() {
        this.TotalTimePaused += ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0 - this.PauseTime;
    }

    public double TimeElapsed {		
        // Pause alone does not freeze this value. It keeps rising until Resume adds the paused
        // span.
        get {return ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0 - this.StartTime - this.TotalTimePaused;}
    }

    public bool IsComplete {
        get { return this.TimeElapsed >= this.Duration && this.Duration >= 0.0; }
    }

    public void UpdateNextTick() {
        this.NextTick += this.Duration / (double)Ticks;
    }

    public bool IsTick { 
        // When Ticks is 0, Start leaves NextTick alone, so with its initial 0 this stays false.
        get{ return this.TimeElapsed >= this.NextTick && this.NextTick > 0.0;}
    }

    public double PercentComplete {
        get {
            // The result is not clamped, so it goes above 1 after completion. A Duration of 0
            // gives infinity or NaN.
            return TimeElapsed / Duration;
        }
    }
}
