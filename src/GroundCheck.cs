/*
 * Child trigger that sets the parent PlayerController's isGrounded flag while it overlaps any
 * collider.
 */
using UnityEngine;

public class GroundCheck : MonoBehaviour
{
    PlayerController playerController;

    void Awake()
    {
        playerController = GetComponentInParent<PlayerController>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        playerController.isGrounded = true;
    }

    void OnTriggerStay2D(Collider2D other)
    {
        playerController.isGrounded = true;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Exiting one collider clears the flag, and Stay from a collider that still overlaps sets
        // it again.
        playerController.isGrounded = false;
    }
}
