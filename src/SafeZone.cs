/*
 * When an object tagged Player enters or leaves this 2D trigger, sets isSafe and fires onEnter or
 * onExit, and ignores all other colliders. isSafe starts true before any crossing.
 */
using UnityEngine;
using UnityEngine.Events;

public class SafeZone : MonoBehaviour
{
    public bool isSafe = true;

    public UnityEvent onEnter;
    public UnityEvent onExit;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isSafe = true;
            Debug.Log("Player entered a safe zone. isSafe = " + isSafe);
            onEnter.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isSafe = false;
            Debug.Log("Player exited a safe zone.");
            onExit.Invoke();
        }
    }
}
