/*
 * Drives a guard through patrol, chase, wait and search, running each behaviour as a coroutine
 * that CustomStartCoroutine starts and CustomStopCoroutine clears. FieldOfView calls in from
 * outside: SawPlayer switches to Chase, which walks toward the last seen position and then hits
 * the player if they are within dangerDistance, or else turns a full circle and walks the
 * searchPattern waypoints. After followTime seconds with no sighting in the search or damage
 * state, LostVisionOfPlayer sends the guard back to its patrol path. Update only ticks the damage
 * cooldown and passes the facing to the animator.
 */
using System.Collections;
using UnityEngine;

public class Guard : MonoBehaviour
{

    public enum GuardState
    {
        Patrolling, Chasing, SearchPatterning, DealingDamage, Waiting, Beating
    }

    public GuardState state { get; protected set; } = GuardState.Patrolling;
    public float speed = 5;
    public float chaseSpeed = 10;
    public float waitTime = .3f;
    public float turnSpeed = 90;

    private float chaseDuration = 5;

    public float followTime = 5;

    public Transform patrolPath;
    public Transform searchPattern;

    public float dangerDistance;

    private float chaseTimer;
    private float timeSinceLastSighting;
    private Vector3 lastPlayerPosition;
    private Vector3 lastStopPosition;
    private Coroutine currentCoroutine;
    private string currentCoroutineName;

    public float damageCooldownTime = 3;
    /// <summary>
    /// These are the seconds left before another hit can land. Update counts them down to 0, and
    /// DealDamageToPlayer resets them to damageCooldownTime.
    /// </summary>
    private float damageCooldown;
    public int damageAmount = 10;




    public Transform guardVisuals;

    PlayerHealth player;

    public Animator animator;

    /// <summary>
    /// Reads child world positions in sibling order at the moment of the call, so later moves of
    /// the holder do not change the array already returned.
    /// </summary>
    Vector3[] GetAllWaypoints(Transform pathHolder)
    {
        var waypoints = new Vector3[pathHolder.childCount];
        for (int i = 0; i < waypoints.Length; i++)
        {
            waypoints[i] = pathHolder.GetChild(i).position;
        }
        return waypoints;
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

        var waypoints = GetAllWaypoints(patrolPath);

        transform.position = waypoints[0] + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f);
        guardVisuals.position = transform.position;

        CustomStartCoroutine(FollowPath(waypoints), "patrol coroutine");

        player = FindObjectOfType<PlayerHealth>();
    }

    /// <summary>
    /// Only the last started coroutine is tracked; CustomStopCoroutine stops it with the moves and
    /// turns nested in it.
    /// </summary>
    void CustomStartCoroutine(IEnumerator routine, string coroutineName)
    {
        Debug.Log("Starting " + coroutineName);
        currentCoroutine = StartCoroutine(routine);
        currentCoroutineName = coroutineName;
    }

    /// <summary>
    /// Does nothing before the first start, because currentCoroutine stays null until then.
    /// </summary>
    void CustomStopCoroutine()
    {
        if (currentCoroutine != null)
        {
            Debug.Log("Stoping " + currentCoroutineName);
            StopAllCoroutines();
        }
    }



    // Update is called once per frame
    void Update()
    {
        damageCooldown = Mathf.Max(0, damageCooldown - Time.deltaTime);

        // The 1.3 scale lets a diagonal facing count on both axes: 0.71 * 1.3 = 0.92 rounds to 1,
        // while 0.3 * 1.3 = 0.39 rounds to 0.
        animator.SetInteger("Horizontal", Mathf.RoundToInt(transform.up.x * 1.3f));
        animator.SetInteger("Vertical", Mathf.RoundToInt(transform.up.y * 1.3f));
    }

    int GetClosestIndexOf(Vector3[] waypoints)
    {
        var bestIndex = 0;
        var bestDistance = float.MaxValue;
        for (int i = 0; i < waypoints.Length; i++)
        {
            var d = Vector3.Distance(waypoints[i], transform.position);

            if (d < bestDistance)
            {
                bestIndex = i;
                bestDistance = d;
            }
        }
        return bestIndex;
    }

    IEnumerator FollowPath(Vector3[] waypoints)
    {

        // Starts at the nearest waypoint rather than at index 0, so a guard coming back from a
        // search picks up the loop where it is.
        int targetWaypointIndex = GetClosestIndexOf(waypoints);
        Vector3 targetWaypoint = waypoints[targetWaypointIndex];

        while (true)
        {
            yield return TurnToFace(targetWaypoint);

            yield return MoveTowards(targetWaypoint);

            // Wraps after the last waypoint, so the path loops: with 4 waypoints, index 3 goes to
            // 0.
            targetWaypointIndex = (targetWaypointIndex + 1) % waypoints.Length;
            targetWaypoint = waypoints[targetWaypointIndex];
            yield return new WaitForSeconds(waitTime);
        }
    }

    IEnumerator MoveTowards(Vector3 destination)
    {

        animator.SetBool("Moving", true);
        bool atPosition = false;
        while (!atPosition)
        {
            var currentSpeed = state == GuardState.Chasing ? chaseSpeed : speed;
            var speedThisFrame = currentSpeed * Time.deltaTime;
            var newPos = Vector3.MoveTowards(transform.position, destination, speedThisFrame);

            atPosition = Vector3.Distance(newPos, destination) < 0.001f;

            transform.position = newPos;
            guardVisuals.position = transform.position;

            yield return null;
        }
        animator.SetBool("Moving", false);
    }

    IEnumerator TurnToFace(Vector3 lookTarget)
    {
        var dirToLookTarget = (lookTarget - transform.position).normalized;

        var prevDir = transform.up;

        var angle = Vector2.SignedAngle(transform.up, dirToLookTarget);
        // This is the fraction of the turn covered each frame. With turnSpeed 90, a 45-degree turn
        // gives 2 and a 180-degree turn gives 0.5. Slerp clamps t at 1, so a step above 1 reaches
        // the target at once.
        var angleSpeedStep = Mathf.Abs(turnSpeed / angle);
        var t = 0f;

        // Ends within about a quarter of a degree, so float rounding cannot keep the turn going.
        while (Vector3.Dot(dirToLookTarget, transform.up) < 0.99999f)
        {
            t += angleSpeedStep;
            transform.up = Vector3.Slerp(prevDir, dirToLookTarget, t);
            yield return null;
        }
    }

    IEnumerator TurnAround()
    {
        var prevDir = transform.up;

        var angle = 360;
        // The step is fixed when the turn starts. Turning 90 at 0.016 s gives 144 degrees per
        // frame, so t reaches 144, 288 and then 432, which ends the turn after three frames.
        var angleSpeedStep = turnSpeed * Time.deltaTime * 100;
        var t = 0f;

        while (t < angle)
        {
            t += angleSpeedStep;
            transform.up = Quaternion.AngleAxis(t, Vector3.forward) * prevDir;
            yield return null;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        ShowPath(patrolPath);

        ShowPath(searchPattern);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(lastStopPosition, 2f);

    }

    void ShowPath(Transform path)
    {
        var startPos = path.GetChild(0).position;
        var previousPos = startPos;

        foreach (Transform waypoint in path)
        {
            Gizmos.DrawSphere(waypoint.position, .3f);
            Gizmos.DrawLine(previousPos, waypoint.position);
            previousPos = waypoint.position;
        }
        Gizmos.DrawLine(previousPos, startPos);
    }

    public void SawPlayer(Vector3 playerPosition)
    {
        timeSinceLastSighting = 0;
        lastPlayerPosition = playerPosition;
        chaseTimer = chaseDuration;

        // A sighting during a chase only refreshes lastPlayerPosition, and Chase reads that value
        // every frame.
        if (state != GuardState.Chasing)
        {
            CustomStopCoroutine();
            CustomStartCoroutine(Chase(), " Chasing Coroutine");
        }
    }

    IEnumerator Chase()
    {
        state = GuardState.Chasing;
        // The search pattern is parented to the guard and aligned with it, so it travels with the
        // guard during the chase. StartSearch later detaches it, which leaves it laid out around
        // the spot where the chase ended.
        searchPattern.transform.parent = transform;

        searchPattern.transform.localPosition = Vector3.zero;
        searchPattern.transform.up = transform.up;

        var moveTowardsPlayer = MoveTowards(lastPlayerPosition);
        var playerIsCloseBy = Vector3.Distance(player.transform.position, transform.position) < dangerDistance;

        var turnToPlayer = playerIsCloseBy ? TurnToFace(player.transform.position) : TurnToFace(lastPlayerPosition);

        while (state == GuardState.Chasing)
        {
            // The move and turn iterators are stepped by hand one frame at a time and rebuilt
            // below on every frame, so the guard steers toward a target that SawPlayer can change.
            moveTowardsPlayer.MoveNext();
            turnToPlayer.MoveNext();

            var diff = lastPlayerPosition - transform.position;
            // The stop point lies half of dangerDistance short of the last seen position. With the
            // player 10 units away and dangerDistance 4, the guard aims 8 units along the line.
            var stopPosition = transform.position + diff.normalized * (diff.magnitude - dangerDistance * .5f);
            lastStopPosition = stopPosition;

            if (Vector3.Distance(stopPosition, transform.position) < 0.001f)
            {
                break;
            }

            timeSinceLastSighting = 0;
            playerIsCloseBy = Vector3.Distance(player.transform.position, transform.position) < dangerDistance;
            moveTowardsPlayer = MoveTowards(stopPosition);
            turnToPlayer = playerIsCloseBy ? TurnToFace(player.transform.position) : TurnToFace(lastPlayerPosition);


            yield return null;
        }

        // After the chase, only distance decides the outcome: a living player within
        // dangerDistance is hit, and otherwise the guard turns and searches.
        var playerInProximity = GetPlayerInProximity();


        if (playerInProximity != null && !playerInProximity.isDead)
        {
            DealDamageToPlayer(playerInProximity);
        }
        else
        {
            Debug.Log("Wait start");
            state = GuardState.Waiting;
            yield return TurnAround();

            Debug.Log("Wait end");
            StartSearch();
        }
    }

    /// <summary>
    /// Detaching first keeps the search waypoints fixed in the world while the guard walks them.
    /// </summary>
    void StartSearch()
    {
        searchPattern.transform.parent = null;
        CustomStopCoroutine();
        CustomStartCoroutine(FollowPath(GetAllWaypoints(searchPattern)), " Search Pattern Coroutine");

        timeSinceLastSighting = 0;
        state = GuardState.SearchPatterning;
    }


    PlayerHealth GetPlayerInProximity()
    {
        var dist = Vector3.Distance(player.transform.position, transform.position);

        if (dist <= dangerDistance)
        {
            return player;
        }
        return null;
    }

    void DealDamageToPlayer(PlayerHealth player)
    {
        // The state becomes DealingDamage even when the cooldown blocks the hit, which lets
        // LostVisionOfPlayer return the guard to patrol later.
        this.state = GuardState.DealingDamage;

        if (damageCooldown <= 0)
        {
            Debug.Log("Dealing damage to player. Boom.");
            player.TakeDamage(damageAmount);
            damageCooldown = damageCooldownTime;
        }
    }

    public void LostVisionOfPlayer()
    {
        // Patrol resumes from the search state, or from a hit the player got away from, after
        // followTime seconds without a sighting.
        timeSinceLastSighting += Time.deltaTime;
        if (timeSinceLastSighting >= followTime && (state == GuardState.SearchPatterning || state == GuardState.DealingDamage))
        {
            CustomStopCoroutine();
            Debug.Log("Returning to patrol, it had to be a wind.");
            CustomStartCoroutine(FollowPath(GetAllWaypoints(patrolPath)), " path follow Coroutine.");

            state = GuardState.Patrolling;
        }
    }
}
