/*
 * When a collider whose GameObject name contains "Particle" enters this trigger while the bucket
 * is not empty, its renderer is switched back on and the manager is told one particle left.
 */
using UnityEngine;


/// <summary>
/// Exit area of the bucket.
/// </summary>
public class BuckektAreaExit : MonoBehaviour
{
    [SerializeField] private BucketManager bucketManager;

    void OnTriggerEnter(Collider other)
    {
        if (!bucketManager.IsEmpty())
        {
            GameObject go = other.gameObject;
            if (go)
            {
                // This is a case-sensitive substring match on the object's name.
                if (go.name.Contains("Particle"))
                {
                    ShowParticle(go);
                    bucketManager.ParticleLeftTheBucket();
                }
            }
        }
    }

    private void HideParticle(GameObject goParticle)
    {
        goParticle.GetComponent<Renderer>().enabled = false;
    }
    private void ShowParticle(GameObject goParticle)
    {
        goParticle.GetComponent<Renderer>().enabled = true;
    }
}
