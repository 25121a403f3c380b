/*
 * Each LateUpdate rebuilds a fan mesh that shows a guard's 90-degree view, casting 51 rays against
 * obstacleLayers and cutting each one at its first hit. Any ray that hits a living PlayerHealth
 * reports the player's position to guard.SawPlayer, and if no ray does, guard.LostVisionOfPlayer
 * is called once for the frame. The mesh object is moved onto the guard, so the vertices are kept
 * relative to it.
 */
using UnityEngine;

public class FieldOfView : MonoBehaviour
{
    private Mesh mesh;
    public LayerMask obstacleLayers;
    public Guard guard;
    public float isometricDistortion;

    private void Start()
    {
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }


    private void LateUpdate()
    {
        var fov = 90f;

        Vector3 origin = Vector3.zero;
        Vector2 guardPosition = new Vector2(guard.transform.position.x, guard.transform.position.y);

        origin.z = 0;

        var rayCount = 50;

        // The fan is centred on the guard's -right direction and swept clockwise, since
        // currentAngle drops 90/50 = 1.8 degrees per ray.
        var currentAngle = GetAngleFromVectorFloat(-guard.transform.right) - fov / 2;

        var angleIncrease = fov / rayCount;
        var viewDistance = 19f;

        Vector3[] vertices = new Vector3[rayCount + 1 + 1];
        Vector2[] uv = new Vector2[vertices.Length];
        int[] triangles = new int[rayCount * 3];

        vertices[0] = origin;

        int vertexIndex = 1;
        int triangleIndex = 0;

        bool isPlayerSeen = false;

        for (int i = 0; i <= rayCount; i++)
        {
            Vector3 localTarget;

            Vector3 direction = GetVectorFromAngle(currentAngle, isometricDistortion);

            // The reach is direction.magnitude * viewDistance, so with distortion 0.5 a vertical
            // ray reaches 9.5 units and a horizontal one reaches 19.
            RaycastHit2D raycastHit2D = Physics2D.Raycast(
                guard.transform.position,
                direction.normalized,
                direction.magnitude * viewDistance,
                obstacleLayers
                );

            if (raycastHit2D.collider == null)
            {
                localTarget = origin + direction * viewDistance;
            }
            else
            {
                // Turns the world hit point into an offset from the guard, which is the space the
                // vertices use.
                localTarget = -guardPosition + raycastHit2D.point;

                var player = raycastHit2D.collider.GetComponent<PlayerHealth>();
                if (player != null && !player.isDead)
                {
                    isPlayerSeen = true;
                    guard.SawPlayer(player.transform.position);
                }

            }
            vertices[vertexIndex] = localTarget;

            // From the second ray on, each ray closes a triangle with the centre and the previous
            // ray's vertex, so 51 rays give 50 triangles.
            if (i > 0)
            {
                triangles[triangleIndex + 0] = 0;
                triangles[triangleIndex + 1] = vertexIndex - 1;
                triangles[triangleIndex + 2] = vertexIndex;

                triangleIndex += 3;
            }

            vertexIndex++;
            currentAngle -= angleIncrease;
        }

        if (!isPlayerSeen)
        {
            guard.LostVisionOfPlayer();
        }

        transform.position = guard.transform.position;
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
    }

    public static float GetAngleFromVectorFloat(Vector3 dir)
    {
        dir = dir.normalized;
        float n = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (n < 0)
        {
            n += 360;
        }
        return n;
    }

    public static Vector3 GetVectorFromAngle(float angle, float isometricDistortion)
    {
        float angleRad = angle * (Mathf.PI / 180f);
        return new Vector3(Mathf.Cos(angleRad), Mathf.Sin(angleRad) * isometricDistortion);
    }
}
