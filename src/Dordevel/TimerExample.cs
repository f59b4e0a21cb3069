/*
 * Starts one Timer on the first StartTimer call, since the field is never cleared; its callbacks
 * log the time left and the end.
 */
using UnityEngine;

namespace Dordevel
{
	public class TimerExample : MonoBehaviour
	{
		private Timer timer;

		public void StartTimer()
		{
			if (timer == null)
			{
				timer = Timer.StartTimer(5, OnTimerEnds, true, OnTimerTick);
			}
		}

		private void OnTimerEnds() 
		{
			Debug.Log("Timer stop");
		}

		private void OnTimerTick(float timeLeft) 
		{
			Debug.Log("Left: " + timeLeft);
		}
	}
}
