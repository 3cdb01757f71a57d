/*
 * Moves an enemy one grid cell at a time toward lower movement cost. Every MonsterMoveCooldown
 * seconds it asks the GameManager on Grid for the cost of its cell and its four neighbours, then
 * steps to the cheapest. StartX and StartY hold its current cell, not only where it started. It
 * deals 1 damage on trigger contact with the player and pauses while the freeze pick-up has it
 * frozen.
 */
using UnityEngine;

public class FollowerEnemy : MonoBehaviour
{
    public GameObject Grid;
    private GameManager GameManager;
    private float currentMove;
    public float MonsterMoveCooldown = 0.5f;

    public int StartX = 10;
    public int StartY = 10;

    private bool frozen;
    
    // Start is called before the first frame update
    void Start()
    {
        MoveEnemy(StartX, StartY);
    }

    // Update is called once per frame
    void Update()
    {
        if (frozen)
        {
            return;
        }

        // Fetched from Grid on every unfrozen frame, so Grid must carry a GameManager before the
        // first move.
        GameManager = Grid.GetComponent<GameManager>();
        currentMove += Time.deltaTime;

        if (currentMove > MonsterMoveCooldown)
        {
            currentMove = 0;
            MoveTo();
        }
    }
    void MoveTo()
    {
        int posActual = GameManager.FindCostMovementMatrix(StartX, StartY);
        int curIzquierda = GameManager.FindCostMovementMatrix(StartX - 1, StartY);
        int curDerecha = GameManager.FindCostMovementMatrix(StartX + 1, StartY);
        int curArriba = GameManager.FindCostMovementMatrix(StartX, StartY - 1);
        int curAbajo = GameManager.FindCostMovementMatrix(StartX, StartY + 1);
        int[] direciones = {posActual, curIzquierda, curDerecha, curArriba, curAbajo };

        int minIndex = 0;
        for (int i = 1; i < direciones.Length; i++)
        {
            Debug.Log("Cost of moving " + i + " is " + direciones[i]);
            // Strict less-than keeps the earlier index on ties, so staying put wins any tie and X
            // minus 1 beats the rest. Example: costs 4,3,3,5,2 pick index 4, the cell at Y plus 1.
            if (direciones[i] < direciones[minIndex])
            {
                minIndex = i;
            }
        }

        switch (minIndex)
        {
            case 1:
                MoveEnemy(StartX-1, StartY);
                break;
            case 2:
                MoveEnemy(StartX + 1, StartY);
                break;
            case 3:
                MoveEnemy(StartX, StartY - 1);
                break;
            case 4:
                MoveEnemy(StartX, StartY + 1);
                break;
        }
    }
    
    public void MoveEnemy(int X, int Y)
    {
        this.StartX = X;
        this.StartY = Y;

        // The local position equals the cell coordinates, one unit per cell.
        transform.localPosition = new Vector3(StartX, StartY, -1);
    }

    /// <summary>
    /// Sent by the freeze pick-up (TimerScript) when the freeze starts and when it ends.
    /// </summary>
    void ToggleFreeze()
    {
        frozen = !frozen;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            Debug.Log("skeleton has collided -------------------------------------");
            Player player = collision.gameObject.GetComponent<Player>();
            // Always deals 1; the player's own damage cooldown limits repeated hits.
            player.DamagePlayer(1);
        }
    }
}
