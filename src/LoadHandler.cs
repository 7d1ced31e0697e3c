/*
 * Shows at most one sand mound object out of several, chosen to match a fill fraction.
 */
using UnityEngine;

public class LoadHandler : MonoBehaviour
{
    public GameObject[] sandMounds = new GameObject[0];

    public void SetPercentBucket(float percent)
    {
        // With four mounds, 0.6 gives ceil(2.4) - 1 = 2, so only the third shows; 0 or less gives
        // -1 and hides every mound.
        int shown = Mathf.CeilToInt(Mathf.Clamp01(percent) * sandMounds.Length) - 1;
        for (int i = 0; i < sandMounds.Length; i++)
        {
            sandMounds[i].SetActive(i == shown);
        }
    }
}
