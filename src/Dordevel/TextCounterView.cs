using UnityEngine;
using UnityEngine.UI;

namespace Dordevel
{
    /// <summary>
    /// Shows a number on the Text of its object; SetValue counts to it over CountTime seconds.
    /// </summary>
    public class TextCounterView : MonoBehaviour
    {
        private const float CountTime = 0.5f;

        private long shownValue;
        private long startValue;
        private long targetValue;
        private float countedTime = CountTime;

        public void ForceSetValue(long value)
        {
            targetValue = value;
            countedTime = CountTime;
            ShowValue(value);
        }

        public void SetValue(long value)
        {
            startValue = shownValue;
            targetValue = value;
            countedTime = 0;
        }

        private void Update()
        {
            if (countedTime >= CountTime) return;
            countedTime += Time.unscaledDeltaTime;
            ShowValue(startValue + (long)((targetValue - startValue) * (double)Mathf.Min(1f, countedTime / CountTime)));
        }

        private void ShowValue(long value)
        {
            shownValue = value;
            GetComponent<Text>().text = value.ToString();
        }
    }
}
