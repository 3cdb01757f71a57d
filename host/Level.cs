// The start's part of the Unity engine: the level's scene as a Unity scene file would hold it,
// the death state of the player's animator controller, and the typed commands. Public, so that
// the tests build and play the very same scene.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level
{
    /// <summary>
    /// The scene that SceneManager built last.
    /// </summary>
    public static Level Current;

    public GameObject Grid, Player, Skeleton, Follower, Pickup, Finish;
    public SwipeInput Swipe;

    /// <summary>
    /// Registers the level as scene 0 of the build and loads it.
    /// </summary>
    public static Level Load()
    {
        SceneManager.scenes = new Action[] { () => Current = new Level() };
        SceneManager.LoadScene(0);
        return Current;
    }

    /// <summary>
    /// The scene's objects, on open cells of GameManager's maze.
    /// </summary>
    Level()
    {
        Grid = new GameObject("Grid");
        GameManager gameManager = Grid.AddComponent<GameManager>();
        gameManager.HealthText = new GameObject("HUD").AddComponent<Text>();
        gameManager.HealthText.text = "HP: 3";
        gameManager.FadeScreen = new GameObject("Fade").AddComponent<SpriteRenderer>();

        new GameObject("Checker") { tag = "Checker" }.AddComponent<LevelCheckerScrpit>();

        Player = Place(new GameObject("Player") { tag = "Player" }, gameManager.startX, gameManager.startY);
        Player.AddComponent<AudioSource>();
        Player.AddComponent<Animator>();
        Player.AddComponent<Collider2D>();
        Player.AddComponent<DeathState>();
        Player player = Player.AddComponent<Player>();
        player.rend = Player.AddComponent<SpriteRenderer>();
        player.Up = new Sprite { name = "Up" };
        player.Down = new Sprite { name = "Down" };
        player.Left = new Sprite { name = "Left" };
        player.Right = new Sprite { name = "Right" };
        player.BombPrefab = Engine.Prefab("Bomb");
        player.BombPrefab.AddComponent<Bomb>();
        player.swipeInput = Swipe = new GameObject("SwipePanel").AddComponent<SwipeInput>();
        Serialize(player, "somColisao", new AudioClip { name = "Colisao" });

        Skeleton = Place(new GameObject("Skeleton") { tag = "Inimigo" }, 7, 1);
        Skeleton.AddComponent<Collider2D>();
        Serialize(Skeleton.AddComponent<SkeletonBehavior>(), "waypoints",
            new[] { new Vector3(7, 1, 0), new Vector3(10, 1, 0), new Vector3(10, 2, 0), new Vector3(7, 2, 0) });

        Follower = new GameObject("FollowerEnemy") { tag = "Inimigo" };
        Follower.transform.parent = Grid.transform;
        Follower.AddComponent<Collider2D>();
        Follower.AddComponent<FollowerEnemy>().Grid = Grid;

        Pickup = Place(new GameObject("Timer"), 3, 4);
        Pickup.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Timer" };
        GameObject pickupTrigger = Place(new GameObject("TimerTrigger"), 3, 4);
        pickupTrigger.transform.parent = Pickup.transform;
        pickupTrigger.AddComponent<Collider2D>();
        pickupTrigger.AddComponent<TimerScript>();

        Finish = Place(new GameObject("FinishTile"), 5, 6);
        Finish.AddComponent<Collider2D>();
        Serialize(Finish.AddComponent<FinishTileScript>(), "GameManager", gameManager);
    }

    static GameObject Place(GameObject obj, int x, int y)
    {
        obj.transform.position = new Vector3(x, y, 0);
        return obj;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as Unity does from a scene.
    /// </summary>
    static void Serialize(object component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }

    /// <summary>
    /// Runs frames for one typed command and gives the status line, or says what it skipped.
    /// </summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] numbers = words.Skip(1)
            .Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : float.NaN)
            .ToArray();
        string command = words.Length > 0 && !numbers.Any(float.IsNaN) ? words[0] : "";

        switch ((command, numbers.Length))
        {
            case ("left", 0): Press("Horizontal", -1); break;
            case ("right", 0): Press("Horizontal", 1); break;
            case ("up", 0): Press("Vertical", 1); break;
            case ("down", 0): Press("Vertical", -1); break;
            case ("swipe", 2):
                Current.Swipe.OnPointerDown(new PointerEventData { position = new Vector2(0, 0) });
                Current.Swipe.OnPointerUp(new PointerEventData { position = new Vector2(numbers[0], numbers[1]) });
                Engine.Step();
                break;
            case ("bomb", 0):
                Current.Player.GetComponent<Player>().DropBomb();
                Engine.Step();
                break;
            case ("wait", 1) when numbers[0] >= 0:
                Engine.Run((int)MathF.Round(numbers[0] * 60));
                break;
            default:
                return "unknown or malformed command, skipped: " + line;
        }
        return Current.Status();
    }

    static void Press(string axis, float value)
    {
        Input.axes[axis] = value;
        Engine.Step();
    }

    /// <summary>
    /// The time, the player's cell and sprite, the HUD, the saved lives, each enemy's cell and
    /// the fade overlay's alpha.
    /// </summary>
    public string Status()
    {
        GameManager gameManager = Grid.GetComponent<GameManager>();
        string lives = PlayerPrefs.HasKey("Lives") ? PlayerPrefs.GetInt("Lives", 0).ToString() : "unsaved";
        return string.Create(CultureInfo.InvariantCulture,
            $"t={Time.time:0.00} player={Cell(Player)} sprite={Player.GetComponent<Player>().rend.sprite?.name} hud={gameManager.HealthText.text} " +
            $"lives={lives} skeleton={Cell(Skeleton)} follower={Cell(Follower)} fade={gameManager.FadeScreen.color.a:0.00}");
    }

    static string Cell(GameObject obj)
    {
        Vector3 position = obj.transform.position;
        return Engine.Objects.Contains(obj) ? $"({Mathf.RoundToInt(position.x)},{Mathf.RoundToInt(position.y)})" : "gone";
    }
}

/// <summary>
/// The player's animator controller, death state only: once the Animator is enabled with
/// "HasDied" set, the clip plays for 1 s and its state exit runs PlayerDeathScript.
/// </summary>
public class DeathState : MonoBehaviour
{
    private float played;
    private bool exited;

    void Update()
    {
        Animator animator = GetComponent<Animator>();
        if (exited || !animator.enabled || !animator.GetBool("HasDied"))
        {
            return;
        }

        played += Time.deltaTime;
        if (played >= 1f)
        {
            exited = true;
            new PlayerDeathScript().OnStateExit(animator, new AnimatorStateInfo(), 0);
        }
    }
}
