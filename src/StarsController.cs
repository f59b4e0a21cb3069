/*
 * Shows this object with the first count entries of Stars active and the rest inactive; Hide
 * deactivates it.
 */
using UnityEngine;

public class StarsController : MonoBehaviour
{
    public GameObject[] Stars;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowStars(int count)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].SetActive(i < count);
        }
    }
}
