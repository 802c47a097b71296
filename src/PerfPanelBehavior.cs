using System;
using System.Diagnostics;
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// Shows frame rate and managed memory on two text meshes, with both refreshed once per interval.
/// </summary>
public class PerfPanelBehavior : MonoBehaviour {
	// Calculate and display the fps (frame rate) and ms (milliseconds per frame).
	// ms is useful for fine performance measurements (ie, am I getting better?)
	// fps is useful for coarse performance measurements (ie, is the game playable?) 
	public float updateInterval = 0.5F;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private bool enabled = true;

	private long peakMem;

	public GameObject FPSValueTextMesh;
	public GameObject MemValueTextMesh;

	void Start() {
		Profiler.enabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!enabled)
			return;
		
		timeleft -= Time.deltaTime;
		// Each frame adds its instantaneous rate scaled by timeScale, so the shown value is the
		// mean of those rates; at timeScale 1 and 20 ms frames it adds 50.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display one fractional digit (f1 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F1}",fps);
			FPSValueTextMesh.GetComponent<tk2dTextMesh>().text = format;
			// Below 10 fps shows red, from 10 up to 30 yellow, and 30 or more white.
			if (fps < 10) {
				FPSValueTextMesh.GetComponent<tk2dTextMesh>().color = Color.red;
			} else if (fps < 30) {
				FPSValueTextMesh.GetComponent<tk2dTextMesh>().color = Color.yellow;
			} else {
				FPSValueTextMesh.GetComponent<tk2dTextMesh>().color = Color.white;
			}

			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
			FPSValueTextMesh.GetComponent<tk2dTextMesh>().Commit();

			Process currentProcess = Process.GetCurrentProcess();
			// Integer division by 1048576 gives whole megabytes, so the F1 format always shows
			// ".0".
			long mem = GC.GetTotalMemory(false) / 1048576;
			// The peak is the highest sample seen since this component was created.
			if (mem > peakMem) {
				peakMem = mem;
			}
			format = System.String.Format("{0:F1}",mem) + "m/" + System.String.Format("{0:F1}",peakMem) + "m";
			MemValueTextMesh.GetComponent<tk2dTextMesh>().text = format;
			// Over 300 MB shows red, over 200 yellow.
			if (mem > 300) {
				MemValueTextMesh.GetComponent<tk2dTextMesh>().color = Color.red;
			} else if (mem > 200) {
				MemValueTextMesh.GetComponent<tk2dTextMesh>().color = Color.yellow;
			} else {
				MemValueTextMesh.GetComponent<tk2dTextMesh>().color = Color.white;
			}
			MemValueTextMesh.GetComponent<tk2dTextMesh>().Commit();
		}
	}
	
	public void OnRuntimePerfClicked() {
		gameObject.SetActive(false);
	}
}
