/*
 * Keeps an aim marker pointing from this object toward the mouse, at most throwDistance away, and
 * on a left click spawns a bottle that flies to where the marker stood at that moment. Flight and
 * cooldown run as separate coroutines, so an earlier bottle can still be in the air when the next
 * throw unlocks.
 */
using UnityEngine;

public class BottleThrow : MonoBehaviour
{
    public Transform aimTarget;
    public float throwDistance;
    public GameObject bottlePrefab;
    public float bottleSpeed = 1f;
    public float throwCooldown = 2f;
    private bool canThrow = true;

    public void Update()
    {
        Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 direction = mouseWorldPosition - transform.position;

        direction.z = 0;
        // Clamps the reach: with throwDistance 5, a cursor 8 units away gives 5, and a cursor 3
        // units away gives 3.
        var travel = Mathf.Min(throwDistance, direction.magnitude);
        aimTarget.position = transform.position + direction.normalized * travel;

        if (Input.GetMouseButtonDown(0) && canThrow)
        {
            StartCoroutine(BottleFlight(aimTarget.position));
            canThrow = false;
            StartCoroutine(StartCooldown());
        }

    }

    System.Collections.IEnumerator BottleFlight(Vector3 end)
    {
        var bottle = Instantiate(bottlePrefab, transform.position, Quaternion.identity);
        while (Vector3.Distance(bottle.transform.position, end) > 0.001f)
        {
            bottle.transform.position = Vector3.MoveTowards(bottle.transform.position, end, Time.deltaTime * bottleSpeed);

            yield return null;
        }

        Debug.Log("Bottle Explode at " + end.ToString());
        yield return null;
    }
    System.Collections.IEnumerator StartCooldown()
    {
        yield return new WaitForSeconds(throwCooldown);
        canThrow = true;
    }
}
