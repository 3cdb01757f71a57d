using UnityEngine;

/// <summary>
/// Patrol enemy looping through its waypoints in order.
/// </summary>
public class SkeletonBehavior : MonoBehaviour
{
    public GameObject gameManager;
    public float contador;

    private int playerXpos;
    private int playerYpos;
    private int trajectoryPosition;

    [SerializeField]
    private Vector3[] waypoints;
    private Vector3 targetPosition;
    private int n_waypoint = 0;

    public bool andaNaHorizontal = true;

    [SerializeField]
    private float speed = 2.8f;

    public int StartX = 10;
    public int StartY = 10;
    public float TimeToMove = 0.5f;
    public int DamageDealt = 1;
    public bool CanDamage = true;
    public Vector2[] Trajectoria = { new Vector2(0, 0), new Vector2(0, 0) };

    private bool frozen;

    void Move()
    {
        // Speed is in units a second, so the pace does not depend on frame rate.
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Needs at least one waypoint or this throws.
        targetPosition = waypoints[n_waypoint];
    }

    // Update is called once per frame
    void Update()
    {
        if (frozen)
        {
            return;
        }
       
        // Exact equality is reached because MoveTowards lands on the target once close enough.
        if(targetPosition == this.transform.position)
        {            
            // The first waypoint is assigned twice, so the cycle starts by revisiting waypoint 0.
            targetPosition = waypoints[n_waypoint];
            n_waypoint++;
            if(n_waypoint == waypoints.GetLength(0))
            {
                n_waypoint = 0;
            }
        }
        this.Move();
    }

    /// <summary>
    /// Sent by the freeze pick-up (TimerScript) when the freeze starts and when it ends.
    /// </summary>
    void ToggleFreeze()
    {
        frozen = !frozen;
    }
}
