/*
 * Shows a countdown in a TextMeshPro label and can also drive a progress bar. SetTime starts the
 * countdown. Update then recomputes the display every frame from the real time elapsed since that
 * call, so one SetTime call covers the whole countdown.
 */
using UnityEngine;
using TMPro;


public class CountDownTimerCtrl : MonoBehaviour {
	public TextMeshProUGUI TimerText;
	
	public ProgressPanelCtrl ProgressBar;

	public bool enableProgressBar;
	public bool labelFormat;

	bool _timerStarted;
	float _startTime;
	int _counter;
	int _totalTime;

	void Start() {
		TimerText.text = "";

		if (ProgressBar != null) {
			ProgressBar.SetProgress(0f);
		}
	}

	public void SetTime(int counter, int totalTime) {
		_counter = counter;
		_totalTime = totalTime;

		_startTime = Time.realtimeSinceStartup;
		_timerStarted = true;
	}

	public void SetTime(int counter) {
		SetTime(counter, 0);
	}

	void Update() {
		if (!_timerStarted) {
			return;
		}

		// Real time ignores Time.timeScale, so the countdown keeps running while the time scale is
		// 0.
		var elapsedTime = Time.realtimeSinceStartup - _startTime;

		int remainingTime = _counter - (int)elapsedTime;

		if (remainingTime < 0) {
			remainingTime = 0;
		}

		// Example: 3725 seconds gives h=1, m=2, s=5, shown as 01:02:05, or as 1h 2m in label
		// format.
		var h = remainingTime / 3600;
		var m = (remainingTime % 3600) / 60;
		var s = (remainingTime % 3600) % 60;

		if (labelFormat) {
			if (h == 0 && m == 0) {
				TimerText.text = s.ToString()+ "s";
			} else {
				TimerText.text = h.ToString() + "h " + m.ToString() + "m";
			}
		} else {
			if (h == 0) {
				TimerText.text = m.ToString("00") + ":" + s.ToString("00");
			} else {
				TimerText.text = h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
			}
		}

		if (enableProgressBar && ProgressBar != null) {
			// With the one-argument SetTime the total is 0, so this division gives NaN or negative
			// infinity, and the check below leaves the bar unchanged.
			float progress = (float)(_totalTime - remainingTime) / _totalTime;

			if (progress >= 0.0f) {
				ProgressBar.SetProgress(progress);
			}
		}
	}
}
