using System;
using UnityEngine;

namespace Dordevel
{
    public class Timer : MonoBehaviour
    {
        private float timeLeft;
        private bool ignoreTimeScale;
        private Action onEnd;
        private Action<float> onTick;

        /// <summary>
        /// Counts down on its own new object, which it destroys at zero. With ignoreTimeScale it
        /// counts unscaled time, so it runs while the game is paused.
        /// </summary>
        public static Timer StartTimer(float seconds, Action onEnd, bool ignoreTimeScale, Action<float> onTick)
        {
            Timer timer = new GameObject("Timer").AddComponent<Timer>();
            timer.timeLeft = seconds;
            timer.ignoreTimeScale = ignoreTimeScale;
            timer.onEnd = onEnd;
            timer.onTick = onTick;
            return timer;
        }

        private void Update()
        {
            timeLeft -= ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (timeLeft > 0)
            {
                if (onTick != null) onTick(timeLeft);
                return;
            }
            if (onEnd != null) onEnd();
            Destroy(gameObject);
        }
    }
}
