using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Yet another unity singleton to make change things to the main camera
/// Used for shake
/// </summary>
public class ShakeManager : MonoBehaviour
{
    public static ShakeManager Instance;
    Vector3 originalPosition = Vector3.zero;
    /// <summary>
    /// Magnitudes of all shakes currently running; only the strongest one moves the camera.
    /// </summary>
    List<float> magnitudes = new List<float>(); // When shaking a lot, 2 shaker in one instance but for the camera only

    void Awake()
    {
        originalPosition = transform.localPosition;
        Instance = this;
    }

    void OnValidate()
    {
        Instance = this;
    }

    public void Shake(float duration, float magnitude)
    {
        // The coroutine runs on the current instance.
        Instance.StartCoroutine(ShakeCamera(duration, magnitude));
    }

    public IEnumerator ShakeCamera(float duration, float magnitude)
    {
        magnitudes.Add(magnitude);
        float elapsed = 0.0f;

        while (elapsed < duration)
        {
            //Check if someone want stronger camera shake
            bool canShake = true;

            // A weaker shake pauses while a stronger one is active, and its elapsed time does not
            // advance, so it resumes its remaining duration afterwards.
            foreach (float mag in magnitudes)
            {
                if (mag > magnitude)
                {
                    canShake = false;
                    break;
                }
            }

            if (canShake)
            {
                //Randomise ShakeManager positions and time elapsed
                float x = Random.Range(-1f, 1f) * magnitude;
                float y = Random.Range(-1f, 1f) * magnitude;

                transform.localPosition = new Vector3(x, y, originalPosition.z);

                elapsed += Time.deltaTime;
            }

            yield return null;
        }

        // Remove takes out one matching value, so two shakes with equal magnitude each remove
        // their own entry.
        magnitudes.Remove(magnitude);

        // The camera returns to its start position only when no shake remains.
        if (magnitudes.Count == 0)
            transform.localPosition = originalPosition; //Set ShakeManager position to its origin
    }
}
