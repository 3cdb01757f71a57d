/*
 * Drives a grid-based player. Each frame it turns keyboard or swipe input into a buffered
 * direction, asks GameManager which cells are free, and slides with MoveTowards toward the
 * farthest free cell in a straight line. Health and lives load from PlayerPrefs in Start and drop
 * on enemy contact, with a one-second window of invulnerability after each hit. The new values go
 * to GameManager for display and to the level checker script for storage. Losing the last life
 * plays the death animation, whose exit behaviour calls FadeOut and then GameOver. GameManager
 * must exist by Start, since loading and positioning call into it.
 */
using UnityEngine;

/// <summary>
/// Order matters: Update walks these values in declaration order, so a later valid direction
/// overwrites an earlier one's target. None never yields a target.
/// </summary>
enum Direction { Up, Down, Right, Left, None }
public class Player : MonoBehaviour
{
    /// <summary>
    /// Only while this is set do Left Shift presses halve and then restore MoveCooldown.
    /// </summary>
    public bool SprintUnlocked;

    /// <summary>
    /// Remaining lives; if none are left after a death, the death animation plays instead of a
    /// respawn.
    /// </summary>
    private int playerLives;
    private int hitPoints;

    //Sprites Player
    public Sprite Up;
    public Sprite Down;
    public Sprite Right;
    public Sprite Left;

    //Render Sprite
    public SpriteRenderer rend;

    //Animation
    private Animator myAnimator;

    //Bomb
    public GameObject BombPrefab;

    //GameManager
    private GameManager gameManager;

    /// <summary>
    /// Update reads this swipe catcher's direction and zeroes it every frame, so it must be
    /// assigned.
    /// </summary>
    public SwipeInput swipeInput;

    //mobile
    Vector3 firstTouch;
    Vector3 lastTouch;
    float dragDistance;

    //Audio
    [SerializeField]
    private AudioClip somColisao;

    private AudioSource audioSource;

    //Script Checker Levels
    private LevelCheckerScrpit checkerScript;

    //Vida Inicial
    private int inicialPlayerLives = 5;
    /// <summary>
    /// Starting values of 5 lives and 3 hit points are used when PlayerPrefs has no saved entry.
    /// Hit points also reset to 3 after each lost life.
    /// </summary>
    private int inicialHitPoints = 3;

    //Posição Matriz
    private int playerXpos;
    private int playerYpos;
    /// <summary>
    /// Row taken from y and column taken from x, both set by SetArrayPosition.
    /// </summary>
    private int myArrayPositionI;
    private int myArrayPositionJ;
    /// <summary>
    /// The player's cell, rounded from its world position and refreshed in Update before the move
    /// checks.
    /// </summary>
    private int playerCurrentX;
    private int playerCurrentY;

    //Bomb Config
    public int NumberOfBombs = 2;

    //Sandglass Config
    public int ContadorAreiaMovedica = 3;

    //player damage
    private bool canBeDamaged = true;
    /// <summary>
    /// Seconds of invulnerability after a hit; countDamageCooldown counts up to this while
    /// canBeDamaged is false.
    /// </summary>
    private float damageCoolDown = 1f;
    private float countDamageCooldown = 0f;

    /// <summary>
    /// Reset to normalSpeed every frame; KeyboardInput may zero it for that frame only.
    /// </summary>
    private float speed;

    [SerializeField]
    private float normalSpeed = 3f;

    private float horizontal;
    private float vertical;

    /// <summary>
    /// The world cell the player slides toward; it equals the current position while standing
    /// still.
    /// </summary>
    Vector3 targetPosition;

    /// <summary>
    /// nextDirection holds this frame's input. currentDirection is read only by Move, which does
    /// nothing when it is None.
    /// </summary>
    Direction currentDirection = Direction.Down, nextDirection;

    /// <summary>
    /// Buffered requests, set from nextDirection and kept across frames until some direction gives
    /// a valid move. A turn pressed mid-slide therefore takes effect once the player nears a cell.
    /// Several flags can be true at once.
    /// </summary>
    bool tryGoingUp = false;
    bool tryGoingDown = false;
    bool tryGoingLeft = false;
    bool tryGoingRight = false;

    float timer = 0;
    /// <summary>
    /// Halved while Left Shift is held with sprint unlocked.
    /// </summary>
    float MoveCooldown = 0.10f;

    private void Awake()
    {
        // Fetched in Awake so the collision sound can play from the first trigger on.
        this.audioSource = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Found before LoadHP and SetInicialPosition, which both call into it.
        gameManager = FindObjectOfType<GameManager>();
        checkerScript = GameObject.FindGameObjectWithTag("Checker").GetComponent<LevelCheckerScrpit>();
        myAnimator = this.GetComponent<Animator>();
        // The animator stays off until the last life is lost, when DeathRestart enables it to play
        // the death state.
        myAnimator.enabled = false;
        this.LoadHP();
        this.LoadLives();
        print("HP: " + hitPoints);
        print("L: " + playerLives);
        this.SetInicialPosition();
    }

    // Update is called once per frame
    void Update()
    {
        // Reset every frame so a zero set by KeyboardInput lasts one frame only.
        speed = normalSpeed;
        float deltaX = targetPosition.x - transform.position.x;
        float deltaY = targetPosition.y - transform.position.y;

        // The sprite faces the remaining gap to the target. If both axes differ by at least 0.1,
        // the vertical check runs last and wins.
        if (IsMoving())
        {
            if (IsMovingHorizontally())
            {
                if (deltaX > 0)
                    rend.sprite = Right;
                if (deltaX < 0)
                    rend.sprite = Left;
            }

            if (IsMovingVertically())
            {
                if (deltaY > 0)
                    rend.sprite = Up;
                if (deltaY < 0)
                    rend.sprite = Down;
            }
        }else{
            // Standing still always shows the Down sprite, whatever the last heading was.
            rend.sprite = Down;
        }
        
        // Swipe runs after keyboard and overwrites nextDirection, so a held key loses to a
        // stored swipe; the swipe is cleared once read.
        KeyboardInput();
        SwipeInput(swipeInput.direction);
        swipeInput.direction = Vector2.zero;

        // Only the direction picked this frame is flagged; flags from earlier frames stay set
        // until cleared below.
        if(nextDirection == Direction.Up)
        {
            tryGoingUp = true;
        }

        if (nextDirection == Direction.Down)
        {
            tryGoingDown = true;
        }

        if (nextDirection == Direction.Left)
        {
            tryGoingLeft = true;
        }

        if (nextDirection == Direction.Right)
        {
            tryGoingRight = true;
        }


        // Rounding snaps to the nearest cell: at x 2.4 the cell is 2, and at 2.6 it is 3.
        playerCurrentX = Mathf.RoundToInt(transform.position.x);
        playerCurrentY = Mathf.RoundToInt(transform.position.y);

        bool bDidInputValid = false;
        Vector3 currentRoundedPosition = new Vector3(playerCurrentX, playerCurrentY, 0);

        // Each flagged direction is tried from the rounded cell. If several succeed, the last one
        // in enum order sets targetPosition.
        foreach(Direction directionEnum in System.Enum.GetValues(typeof(Direction)))
        {
            if (IsTryGoing(directionEnum))
            {
                bool isValid = true;

                // A direction is accepted when the player is already at least 0.1 off the cell
                // centre on that axis, which allows reversing mid-slide. It is also accepted when
                // the player is within 0.1 of the centre. A perpendicular turn mid-slide waits in
                // its flag until the player nears a cell.
                if( IsInDirection(directionEnum, currentRoundedPosition) || Vector3.Distance(transform.position, currentRoundedPosition) <= 0.1f)
                {
                    // The adjacent cell must be free. Then plus grows while the next cell is also
                    // free, so the target is the last free cell before a blocked one. Example:
                    // from (2,3) going Right, with (3,3) and (4,3) free and (5,3) blocked, plus
                    // ends at 2 and the target is (4,3).
                    if(gameManager.CanMove(AddToPositionWithDirection(playerCurrentX, playerCurrentY, 1, directionEnum, ref isValid)))
                    {
                        int plus = 1;
                        while (gameManager.CanMove(AddToPositionWithDirection(playerCurrentX, playerCurrentY, plus + 1, directionEnum, ref isValid)))
                        {
                            plus++;
                        }

                        targetPosition = AddToPositionWithDirection((float)playerCurrentX, (float)playerCurrentY, (float)plus, directionEnum, ref isValid);
                        bDidInputValid = true;
                    }
                }
            }
        }

        // Clears every buffered request, including the ones whose directions did not succeed.
        if(bDidInputValid)
        {
            tryGoingUp = tryGoingDown = tryGoingRight = tryGoingLeft = false;
        }

        // Draws a one-unit cross at the target in the Scene view.
        Debug.DrawLine(new Vector3(targetPosition.x - 0.5f, targetPosition.y, 0), new Vector3(targetPosition.x + 0.5f, targetPosition.y, 0));
        Debug.DrawLine(new Vector3(targetPosition.x, targetPosition.y - 0.5f, 0), new Vector3(targetPosition.x, targetPosition.y + 0.5f, 0));
        // Moves at most speed times deltaTime units this frame and stops exactly on the target.
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * speed);

        if (Input.GetKeyUp(KeyCode.Z)){
        }

        if (SprintUnlocked)
        {
            // Halving on press and doubling on release restore the value, so 0.10 becomes 0.05 and
            // then 0.10 again.
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                MoveCooldown /= 2;
            }
            
            if (Input.GetKeyUp(KeyCode.LeftShift))
            {
                MoveCooldown *= 2;
            }
        }
            
        if (Input.touchCount == 1)
        {
            //execute single touch commands

            // Counts once per tap, on the frame the touch begins.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
                ContadorAreiaMovedica++;
        }

        // A left click also raises ContadorAreiaMovedica, except while exactly two touches are
        // down.
        if (Input.touchCount == 2)
        {
            //execute double tocuh events


        }else if (Input.GetMouseButtonDown(0) )
        {
            ContadorAreiaMovedica++;
        }

        timer += Time.deltaTime;

        // Damage is re-enabled once countDamageCooldown reaches damageCoolDown, one second after
        // the hit by default.
        if (!this.canBeDamaged)
        {
            countDamageCooldown += Time.deltaTime;
            if (countDamageCooldown >= damageCoolDown)
            {
                this.canBeDamaged = true;
            }
        }
    }

    /// <summary>
    /// The target is set to the start so the player does not slide back toward an old target. The
    /// array position takes the row from y and the column from x.
    /// </summary>
    public void SetInicialPosition()
    {
        transform.position = new Vector3(gameManager.startX, gameManager.startY, 0);
        targetPosition = transform.position;
        SetArrayPosition((int)transform.position.y, (int)transform.position.x);
    }

    void SwipeInput(Vector2 direction)
    {
        // Dominant axis wins; an exact diagonal or a zero vector leaves the keyboard's direction.
        if(Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            if (direction.x > 0)
            {
                nextDirection = Direction.Right;
            }
            if (direction.x < 0)
            {
                nextDirection = Direction.Left;
            }
        }else if(Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
        {
            if (direction.y > 0)
            {
                nextDirection = Direction.Up;
            }
            if (direction.y < 0)
            {
                nextDirection = Direction.Down;
            }
        }
    }

    /// <summary>
    /// Horizontal keys win over vertical when both are held. With no input, nextDirection becomes
    /// None, which a swipe may still replace. A nonzero axis value that is not exactly 1 or -1,
    /// such as a partial stick tilt, keeps the previous direction and stops movement for this
    /// frame.
    /// </summary>
    void KeyboardInput()
    {
        horizontal = Input.GetAxisRaw("Horizontal");
        vertical = Input.GetAxisRaw("Vertical");

        if(horizontal != 0 || vertical != 0 )
        {
            if (horizontal == 1)
            {
                nextDirection = Direction.Right;
            }
            else if (horizontal == -1)
            {
                nextDirection = Direction.Left;
            }
            else if (vertical == 1)
            {
                nextDirection = Direction.Up;
            }
            else if (vertical == -1)
            {
                nextDirection = Direction.Down;
            }
            else
            {
                speed = 0;
            }
        }else
        {
            nextDirection = Direction.None;
        }
    }

    /// <summary>
    /// Offsets a position by plus cells in the given direction; None returns the origin and sets
    /// bIsValid to false. This float overload produces the world target, and the Vector2Int
    /// overload produces the cell passed to CanMove.
    /// </summary>
    Vector3 AddToPositionWithDirection(float playerX, float playerY, float plus, Direction direction, ref bool bIsValid)
    {
        bIsValid = true;
        switch (direction)
        {
            case Direction.Up:
                return new Vector3(playerX, playerY + plus, 0);
            case Direction.Down:
                return new Vector3(playerX, playerY - plus, 0);
            case Direction.Right:
                return new Vector3(playerX + plus, playerY, 0);
            case Direction.Left:
                return new Vector3(playerX - plus, playerY, 0);
        }

        bIsValid = false;
        return new Vector3(0, 0, 0);
    }

    Vector2Int AddToPositionWithDirection(int playerX, int playerY, int plus, Direction direction, ref bool bIsValid)
    {
        bIsValid = true;
        switch (direction)
        {
            case Direction.Up:
                return new Vector2Int(playerX, playerY + plus);
            case Direction.Down:
                return new Vector2Int(playerX, playerY - plus);
            case Direction.Right:
                return new Vector2Int(playerX + plus, playerY );
            case Direction.Left:
                return new Vector2Int(playerX - plus, playerY );
        }

        bIsValid = false;
        return new Vector2Int(0, 0);
    }

    /// <summary>
    /// Tells whether the player stands at least 0.1 from target on the axis of this direction; None
    /// always returns false.
    /// </summary>
    bool IsInDirection(Direction direction, Vector3 target)
    {
        switch (direction)
        {
            case Direction.Up:
            case Direction.Down:
                return IsVerticalMovement(target);
            case Direction.Left:
            case Direction.Right:
                return IsHorizontalMovement(target);
        }

        return false;
    }

    /// <summary>
    /// Maps a direction to its buffered flag. None has no flag, so the loop in Update never acts on
    /// it.
    /// </summary>
    bool IsTryGoing(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                return tryGoingUp;
            case Direction.Down:
                return tryGoingDown;
            case Direction.Right:
                return tryGoingRight;
            case Direction.Left:
                return tryGoingLeft;
        }

        return false;
    }

    bool IsMoving()
    {
        // Compares with z forced to 0, so an offset in z alone does not count as moving. Unity's
        // vector equality also allows a tiny tolerance.
        return targetPosition != new Vector3(transform.position.x, transform.position.y, 0);
    }

    bool IsMovingHorizontally()
    {
        return IsMoving() && IsHorizontalMovement(targetPosition);
    }

    /// <summary>
    /// True when the x gap to target is at least 0.1: x 2.0 against 2.05 is not horizontal, but
    /// against 2.2 it is.
    /// </summary>
    bool IsHorizontalMovement(Vector3 target)
    {
        float epsilon = 0.1f;
        float minX = target.x < transform.position.x ? target.x : transform.position.x;
        float maxX = target.x > transform.position.x ? target.x : transform.position.x;

        return maxX - minX >= epsilon;
    }

    bool IsMovingVertically()
    {
        return IsMoving() && IsVerticalMovement(targetPosition);
    }

    bool IsVerticalMovement(Vector3 target)
    {
        float epsilon = 0.1f;
        float minY = target.y < transform.position.y ? target.y : transform.position.y;
        float maxY = target.y > transform.position.y ? target.y : transform.position.y;

        return maxY - minY >= epsilon;
    }

    /// <summary>
    /// Uses the same search for the last free cell as Update, written out per direction, from
    /// playerCurrentX and playerCurrentY as Update last computed them. Returns false and leaves the
    /// target unchanged when currentDirection is None or the adjacent cell is blocked.
    /// </summary>
    bool Move(Direction currentOrNext)
    {
        if (currentDirection == Direction.None)
        {
            return false;
        }

        if (currentOrNext == Direction.Up)
        {
            if (gameManager.CanMove(playerCurrentX, playerCurrentY + 1))
            {
                int plus = 1;
                while (gameManager.CanMove(playerCurrentX, playerCurrentY + plus + 1))
                {
                    plus++;
                }
                targetPosition = new Vector3(playerCurrentX, playerCurrentY + plus, 0);
                return true;
            }
            return false;
        }
        else if (currentOrNext == Direction.Down)
        {
            if (gameManager.CanMove(playerCurrentX, playerCurrentY - 1))
            {
                int plus = 1;
                while (gameManager.CanMove(playerCurrentX, playerCurrentY - plus - 1))
                {
                    plus++;
                }
                targetPosition = new Vector3(playerCurrentX, playerCurrentY - plus, 0);
                return true;
            }

            return false;
        }
        else if (currentOrNext == Direction.Left)
        {
            if (gameManager.CanMove(playerCurrentX - 1, playerCurrentY))
            {
                int plus = 1;
                while (gameManager.CanMove(playerCurrentX - plus - 1, playerCurrentY))
                {
                    plus++;
                }
                targetPosition = new Vector3(playerCurrentX - plus, playerCurrentY, 0);

                return true;
            }

            return false;
        }
        else if (currentOrNext == Direction.Right)
        {
            if (gameManager.CanMove(playerCurrentX + 1, playerCurrentY))
            {
                int plus = 1;
                while (gameManager.CanMove(playerCurrentX + plus + 1, playerCurrentY))
                {
                    plus++;
                }
                targetPosition = new Vector3(playerCurrentX + plus, playerCurrentY, 0);
                return true;
            }
            
            return false;
        }

        return false;
    }

    /// <summary>
    /// The collision sound plays for any tagged enemy, but only enemies carrying SkeletonBehavior
    /// deal damage here, using their DamageDealt. FollowerEnemy damages the player from its own
    /// trigger instead.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Inimigo")
        {
            this.audioSource.PlayOneShot(somColisao);
            SkeletonBehavior enemy = collision.gameObject.GetComponent<SkeletonBehavior>();
            if(enemy != null)
            {
                this.DamagePlayer(enemy.DamageDealt);
            }
            

        }

    }

    /// <summary>
    /// Hits are ignored during the invulnerability window. Example: at 1 hit point, damage 1 drops
    /// it to 0, lives go from 5 to 4, hit points reset to 3, and DeathRestart runs 0.18 seconds
    /// later. GameManager receives the 0 before the reset value.
    /// </summary>
    public void DamagePlayer(int damage)
    {
        if (this.canBeDamaged)
        {
            this.hitPoints -= damage;
            gameManager.HealthUpdate(hitPoints);
            this.SaveHitPoints();
            Handheld.Vibrate();
            this.canBeDamaged = false;
            this.countDamageCooldown = 0;

            if (this.hitPoints <= 0)
            {
                this.playerLives--;
                Invoke("DeathRestart", 0.18f);
                this.ResetHitPoints();
                this.SaveLives();
            }
        }
    }

    void DeathRestart()
    {
        // With lives left, the player respawns at the start cell with its target reset. Otherwise
        // the death animation plays, and its exit behaviour calls FadeOut.
        if (playerLives > 0)
        {
            transform.position = new Vector3(gameManager.startX, gameManager.startY, 0);
            targetPosition = transform.position;
        }
        else
        {
            myAnimator.enabled = true;
            myAnimator.SetBool("HasDied", true);
        }
        
    }

    public void FadeOut()
    {
        gameManager.FadeOut();
        // GameOver runs one second later, leaving time for the fade.
        Invoke("GameOver", 1.0f);
    }

    public void GameOver()
    {
        // Deletes every PlayerPrefs entry, so the next LoadHP and LoadLives fall back to 3 and 5.
        PlayerPrefs.DeleteAll();
        gameManager.LooseGame();
    }

    private void ResetHitPoints()
    {
        this.hitPoints = this.inicialHitPoints;
        gameManager.HealthUpdate(hitPoints);
        this.SaveHitPoints();
    }

    public void Dismiss()
    {
        rend.enabled = false;
    }

    private void SaveHitPoints()
    {
        this.checkerScript.UpdateHitPoints(this.hitPoints);
    }

    private void SaveLives()
    {
        this.checkerScript.UpdateLives(this.playerLives);
    }

    private void LoadHP()
    {
        // HealthUpdate is called only when a saved value exists; otherwise GameManager is not told
        // the default until the next hit.
        if (PlayerPrefs.HasKey("Health"))
        {
            hitPoints = PlayerPrefs.GetInt("Health", inicialHitPoints);
            gameManager.HealthUpdate(hitPoints);
        }else{
            this.hitPoints = this.inicialHitPoints;
        }
    }

    private void LoadLives()
    {
        if (PlayerPrefs.HasKey("Lives"))
        {
            playerLives = PlayerPrefs.GetInt("Lives", inicialPlayerLives);
        }
        else
        {
            this.playerLives = this.inicialPlayerLives;
        }
    }

    public void DropBomb()
    {
        // Does nothing once NumberOfBombs reaches 0.
        if(NumberOfBombs > 0)
        {
            NumberOfBombs--;
            // Created as a child so it starts relative to the player, then detached. Clearing the
            // parent keeps its world position, so the bomb stays put as the player moves.
            GameObject bomb = Instantiate(BombPrefab, gameObject.transform);
            bomb.transform.parent = null;
        }
        
    }

    /// <summary>
    /// i is the row and j the column; SetInicialPosition passes y and then x.
    /// </summary>
    public void SetArrayPosition(int i, int j)
    {
        this.myArrayPositionI = i;
        this.myArrayPositionJ = j;
    }
}
