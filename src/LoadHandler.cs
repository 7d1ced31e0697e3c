using UnityEngine;

/// <summary>The bucket's load shown as sand mounds, one for each step of fill (the older way of showing a load).</summary>
public class LoadHandler : MonoBehaviour
{
    public GameObject[] sandMounds = new GameObject[0];

    public void SetPercentBucket(float percent)
    {
        int shown = Mathf.CeilToInt(Mathf.Clamp01(percent) * sandMounds.Length) - 1;
        for (int i = 0; i < sandMounds.Length; i++)
        {
            sandMounds[i].SetActive(i == shown);
        }
    }
}
