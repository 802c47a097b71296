/*
 * Shows a countdown on a UILabel from Duration seconds, driven by the projected server clock. Init
 * sets the duration and the first text, and StartTimer stamps the start and unpauses. Each frame,
 * Update recomputes the whole seconds remaining but touches the label only when that number
 * changes. Above PanicTime the text is simply updated. At or below it, the label is tinted once
 * and pulses each second. When the count reaches -1, the timer stops and OnCompleteCallback runs.
 */
using UnityEngine;
using System.Collections;

public class TimerDisplay : MonoBehaviour
{
    /// <summary>
    /// The tint that ColorShift tweens the label to once the panic threshold is reached.
    /// </summary>
    public Color PANIC_COLOR = new Color(0.89411765f, 0.21960784f, 0.10980392f, 1f);
    public double PanicTime = 10.0; //when time remaining in seconds is at or below this number then the timer will flash.

    public TimeoutHandler OnCompleteCallback;

    public UILabel TimerLabel;
    public double Duration;		// in seconds. 

    /// <summary>
    /// Starts true, so Update does nothing until StartTimer or ResumeTimer runs.
    /// </summary>
    protected bool isPaused = true;
    protected bool hasColorShifted = false;
    protected int _timeRemaining;

    /// <summary>
    /// The last count the label was refreshed for. It starts at 0, and neither Init nor StartTimer
    /// resets it or hasColorShifted.
    /// </summary>
    protected int last_timeRemaining;
    public int timeRemaining
    {
        get { return _timeRemaining; }
    }
    protected double pauseTime;
    protected double totalTimePaused;
    protected double startTime;

    private void Awake()
    {
        if (TimerLabel == null)
        {
            TimerLabel = gameObject.GetComponent<UILabel>();
        }
    }

    public void Init(double duration)
    {
        Duration = duration;
        pauseTime = 0.0;
        totalTimePaused = 0.0;
        // Truncates toward zero, so 90.7 seconds shows as 90.
        _timeRemaining = (int)Duration;

        UpdateTimerText();
    }

    public void StartTimer()
    {
        isPaused = false;
        // Leaves pauseTime and totalTimePaused as they are; Init is what clears them.
        startTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d;
    }

    public void StopTimer()
    {
        isPaused = true;
    }

    public void PauseTimer()
    {
        isPaused = true;
        pauseTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d;
    }

    public void ResumeTimer()
    {
        isPaused = false;
        // Relies on pauseTime having been set by a matching PauseTimer call.
        totalTimePaused += ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d - pauseTime;
    }

    void Update()
    {
        if (!isPaused)
        {
            double elapsedTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d - startTime - totalTimePaused;

            // The cast truncates toward zero, so remaining times between -1 and 1 both read 0. The
            // count therefore reaches -1 one full second after reaching 0. Example: Duration 10
            // with 10.4 elapsed gives 0, and 11.2 elapsed gives -1.
            _timeRemaining = (int)(Duration - elapsedTime);

            if (_timeRemaining != last_timeRemaining)
            {
                last_timeRemaining = _timeRemaining;

                // On completion the label is refreshed, then the timer is stopped so later frames
                // skip this block, and then the callback runs.
                if (_timeRemaining <= -1)
                {
                    UpdateTimerText();
                    StopTimer();
                    if (OnCompleteCallback != null)
                    {
                        OnCompleteCallback();
                    }
                }
                else if ((double)_timeRemaining <= PanicTime)
                {
                    //  change color once
                    if (!hasColorShifted)
                    {
                        ColorShift();
                    }

                    //  do flash thang each second
                    Throb();
                }
                else
                {
                    UpdateTimerText();
                }
            }
        }
    }

    public void UpdateTimerText()
    {
        // Zero is shown as a literal 0s instead of going through SecondsToDhmsFormat.
        if (this._timeRemaining == 0)
        {
            TimerLabel.text = "0s";
        }
        else
        {
            TimerLabel.text = ServiceLocator.time.SecondsToDhmsFormat(this._timeRemaining);
        }
    }

    public void ColorShift()
    {
        // Set before the tween starts so that later Update calls do not start it again.
        hasColorShifted = true;

        // tween color
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", TimerLabel.color,
            "to", PANIC_COLOR,
            "time", 0.25f,
            "onupdate", "onUpdateColor"
        ));
    }

    /// <summary>
    /// iTween calls this by name, through the onupdate argument, on each step of the value tween.
    /// </summary>
    public void onUpdateColor(Color color)
    {
        this.TimerLabel.color = color;
    }

    public void Throb()
    {
        // Scales up over 0.2 s, sets the text at the peak, then after a 0.2 s delay scales back
        // over 0.3 s.
        float speed = .2f;
        float scale = 1.3f;
        // Captured before scaling so the return tween ends at the size the object had when Throb
        // began.
        Vector3 restScale = gameObject.transform.localScale;

        Hashtable popHash = iTween.Hash("time", speed, "easetype", iTween.EaseType.easeInQuad, "scale", new Vector3(scale, scale, scale));
        iTween.ScaleTo(gameObject, popHash);

        // update text shortly before scaling down
        this.SetTimeout(speed, new TimeoutHandler(UpdateTimerText));

        Hashtable BackHash = iTween.Hash("delay", speed, "time", speed * 1.5f, "easetype", iTween.EaseType.easeInQuad, "scale", restScale);
        iTween.ScaleTo(gameObject, BackHash);
    }
}
