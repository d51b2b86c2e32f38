/*
 * Removes its GameObject delay seconds after Start runs.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    [Space(10)]
    public float delay;
    void Start()
    {
        Destroy(gameObject, delay);
    }
}
