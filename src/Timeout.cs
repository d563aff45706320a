using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class Timeout : MonoBehaviour 
{
	public event UnityEngine.Events.UnityAction timeout;

	[System.NonSerialized]
	public float delay;

	/// <summary>
	/// Stays at -1 until Start calls Reset, so nothing counts down before then.
	/// </summary>
	float time = -1;

	bool paused = false;
	
	Coroutine timer;

	/// <summary>
	/// Deactivating the object stops the timer, so each enabling starts it again (stopping the one a
	/// disabled component left running).
	/// </summary>
	void OnEnable()
	{
		if (timer != null) StopCoroutine(timer);
		timer = StartCoroutine(Timer());
	}
	
	public void Start()
	{
		Reset();
	}

	IEnumerator Timer()
	{
		while(true)
		{
			yield return null;
			// Counting starts a frame after OnEnable, and the event fires once per Reset, because
			// time drops to zero or below and then stops counting.
			if (!paused && time > 0f)
			{
				time -= Time.deltaTime;
				if (time <= 0f)
				{
					if (timeout != null)
						timeout.Invoke();
				}
			}
		}
	}

	public void Reset()
	{
		paused = false;
		// A delay of zero or less never fires.
		time = delay;
	}

	public void SetPause(bool newPaused = true)
	{
		paused = newPaused;
	}
}
