/*
 * Full-screen fireworks. Show activates the panel, dims the backdrop to 70% black over 2 s and
 * restarts the coroutine. The coroutine fires each child firework once in its own horizontal slot,
 * then three more rounds at random spots, one every half second.
 */
namespace View
{
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class FireworksUI : MonoBehaviour
    {
        [SerializeField]
        private Image back;
        [SerializeField]
        private Transform fireworksParent;

        public void Show()
        {
            this.gameObject.SetActive(true);
            // Stopping first makes a second Show restart the sequence instead of running two at
            // once.
            this.StopAllCoroutines();
            this.StartCoroutine(this.ShowFireworks());
            this.back.color = Color.clear;
            this.back.DOColor(new Color(0, 0, 0, 0.7f), 2).Play();
        }

        private IEnumerator ShowFireworks()
        {
            var delay = new WaitForSeconds(0.5f);

            // All are hidden first, so each appears only when its turn comes.
            foreach (Transform firework in this.fireworksParent)
            {
                firework.gameObject.SetActive(false);
            }

            SoundController.Play("fireworks", false, true);

            var counter = 0;
            foreach (Transform firework in this.fireworksParent)
            {
                yield return delay;

                var fireworkRT = firework.GetComponent<RectTransform>();
                fireworkRT.anchoredPosition = Vector2.zero;

                // The width is split into one slot per child: with 4 children, child 2 gets x from
                // 0.6 to 0.75.
                var interval = 1.0f / this.fireworksParent.childCount;
                var position = new Vector2(Random.Range(0.1f, interval) + counter * interval, Random.Range(0.2f, 0.7f));

                // Equal anchors pin the firework to that point of the parent; its size is 200 to
                // 600 pixels square.
                fireworkRT.anchorMin = position;
                fireworkRT.anchorMax = position;
                fireworkRT.sizeDelta = new Vector2(100, 100) * Random.Range(2f, 6f);

                fireworkRT.gameObject.SetActive(true);
                fireworkRT.GetComponent<Animator>().Play("Firework");
                counter++;
            }

            // Three more rounds reuse the same objects at random spots across 0.1 to 0.9 of the
            // width.
            for (counter = 0; counter < 3; counter++)
            {
                foreach (Transform firework in this.fireworksParent)
                {
                    yield return delay;

                    var fireworkRT = firework.GetComponent<RectTransform>();
                    fireworkRT.anchoredPosition = Vector2.zero;

                    var position = new Vector2(Random.Range(0.1f, 0.9f), Random.Range(0.2f, 0.7f));

                    fireworkRT.anchorMin = position;
                    fireworkRT.anchorMax = position;
                    fireworkRT.sizeDelta = new Vector2(100, 100) * Random.Range(2f, 6f);

                    fireworkRT.gameObject.SetActive(true);
                    fireworkRT.GetComponent<Animator>().Play("Firework");
                }
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
