/*
 * Sets the player's Rigidbody2D velocity from raw axis input, normalized so diagonal moves are no
 * faster than straight ones, and passes direction and a moving flag to the animator. Once
 * PlayerHealth reports death, input is ignored.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
    public float moveSpeed;
    public Rigidbody2D rb2d;
    private Vector2 moveInput;
    private PlayerHealth health;

    public Animator animator;

    private void Start()
    {
        health = GetComponent<PlayerHealth>();
    }

    void Update()
    {

        if (health.isDead)
        {
            return;
        }

        moveInput.x = Input.GetAxisRaw("Horizontal");
        moveInput.y = Input.GetAxisRaw("Vertical");

        Vector2 normalizedMoveInput = moveInput.normalized;


        rb2d.velocity = normalizedMoveInput * moveSpeed;

        if (moveInput.magnitude > 0.3f)
        {
            animator.SetInteger("Horizontal", Mathf.RoundToInt(moveInput.x * 1.3f));
            animator.SetInteger("Vertical", Mathf.RoundToInt(moveInput.y * 1.3f));
        }

        animator.SetBool("Moving", moveInput.magnitude > 0.3f);

    }
}
