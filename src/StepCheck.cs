/*
 * Trigger helper on a child of the PlayerController that lifts the player while it touches a
 * "Step"-tagged collider and horizontal input is held. Each enter and stay callback raises the
 * player by a tenth of the step's vertical scale, e.g. 0.05 for a scale of 0.5.
 */
using UnityEngine;

public class StepCheck : MonoBehaviour
{
    private PlayerController playerController;

    private void Awake()
    {
        playerController = GetComponentInParent<PlayerController>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Step") && Mathf.Abs(Input.GetAxis("Horizontal")) >= 0.1f)
        {
            playerController.gameObject.transform.position +=
                new Vector3(0, other.transform.localScale.y / 10, 0);
            print("test");
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Step") && Mathf.Abs(Input.GetAxis("Horizontal")) >= 0.1f)
        {
            playerController.gameObject.transform.position +=
                new Vector3(0, other.transform.localScale.y / 10, 0);
            print("test");
        }
    }
}
