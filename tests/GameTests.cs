/*
 * Builds the level through Level.Load before each test and plays it either with the same typed
 * commands as the console or with Engine.Step and direct field changes. Each test then checks
 * positions, the HUD text, PlayerPrefs values and which objects Engine.Objects still holds. Every
 * test gets its own PlayerPrefs file, and Dispose deletes it. Reload writes chosen health and
 * lives and loads the scene again. All waits rest on Time's fixed 60 frames a second, so "wait
 * 0.5" is 30 frames and a half-second step is 30 frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene, frames and PlayerPrefs are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The level as the start builds it, played with the start's typed commands: one test for each
/// thing the game does, then the rules that those rest on.
/// </summary>
public class GameTests : IDisposable
{
    Level level;

    public GameTests()
    {
        // A new file for each test, so no saved Health or Lives carries over between tests or
        // reaches the user's own preferences file.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        level = Level.Load();
    }

    public void Dispose() => PlayerPrefs.DeleteAll();

    GameManager gameManager => level.Grid.GetComponent<GameManager>();
    Player player => level.Player.GetComponent<Player>();

    static void Play(params string[] commands)
    {
        // Level.Command returns a status starting with "t=" only when it ran frames, and a skip
        // message otherwise, so a mistyped command fails the test instead of passing silently.
        foreach (string command in commands)
            Assert.StartsWith("t=", Level.Command(command));
    }

    static Vector3 Position(GameObject obj) => obj.transform.position;

    /// <summary>
    /// Health is always written but Lives only when given, so without it
    /// PlayerPrefs.HasKey("Lives") stays false.
    /// </summary>
    void Reload(int health, int? lives = null)
    {
        PlayerPrefs.SetInt("Health", health);
        if (lives != null)
            PlayerPrefs.SetInt("Lives", lives.Value);
        // LoadScene clears the scene and builds a new Level, so the field must be replaced or the
        // getters would read objects that no longer run.
        level = Level.Load();
    }

    /// <summary>
    /// The chasing enemy steps off and back onto the player's cell: one new contact.
    /// </summary>
    void Hit()
    {
        Vector3 at = Position(level.Player);
        FollowerEnemy follower = level.Follower.GetComponent<FollowerEnemy>();
        // The frame spent at (0, 0) lets Engine.Touch see the pair apart and drop it from its
        // touching set, so the step back counts as a new contact.
        follower.MoveEnemy(0, 0);
        Engine.Step();
        follower.MoveEnemy(Mathf.RoundToInt(at.x), Mathf.RoundToInt(at.y));
        Engine.Step();
    }

    [Fact]
    public void PlayerStandsOnTheStartCellUntilInput()
    {
        Play("wait 1");
        Assert.Equal(new Vector3(gameManager.startX, gameManager.startY, 0), Position(level.Player));
    }

    [Fact]
    public void ArrowKeySlidesToTheFarthestOpenCell_AWallBesideMeansNoMove()
    {
        // From (1, 1), left reaches x = 0 and down reaches row 0, both walls, so the player stays
        // put. Right then slides along row 1 until the wall at (6, 1).
        Play("left", "down", "wait 0.5");
        Assert.Equal(new Vector3(1, 1, 0), Position(level.Player));
        Play("right", "wait 2");
        Assert.Equal(new Vector3(5, 1, 0), Position(level.Player));
    }

    [Fact]
    public void SwipeSlidesAlongItsLargerAxis_AndBeatsAHeldKey()
    {
        // The key is written straight into Input.axes so that it is held during the swipe's frame.
        // Step clears the axes after every frame.
        Input.axes["Horizontal"] = 1;
        // (30, 200) is mostly vertical, and up runs along column 1 through rows 2 to 4 until the
        // wall at (1, 5).
        Play("swipe 30 200", "wait 2");
        Assert.Equal(new Vector3(1, 4, 0), Position(level.Player));
        // Once read, the swipe leaves the keys to steer.
        Play("down", "wait 2");
        Assert.Equal(new Vector3(1, 1, 0), Position(level.Player));
    }

    [Fact]
    public void SpriteFacesTheSlide_AndDownStandingStill()
    {
        Play("right", "wait 0.1");
        Assert.Same(player.Right, player.rend.sprite);
        Play("wait 2");
        Assert.Same(player.Down, player.rend.sprite);
    }

    [Fact]
    public void SkeletonWalksItsWaypointsInOrder_RoundAndRound()
    {
        Vector3[] waypoints = { new Vector3(7, 1, 0), new Vector3(10, 1, 0), new Vector3(10, 2, 0), new Vector3(7, 2, 0) };
        List<Vector3> reached = new List<Vector3>();
        // 420 frames are 7 s. A waypoint is recorded only when it differs from the last one
        // recorded, so resting on it for several frames counts once.
        for (int frame = 0; frame < 420; frame++)
        {
            Engine.Step();
            Vector3 at = Position(level.Skeleton);
            if (waypoints.Contains(at) && (reached.Count == 0 || reached[^1] != at))
                reached.Add(at);
        }
        Assert.Equal(waypoints.Concat(waypoints), reached.Take(8));
    }

    [Fact]
    public void FollowerStepsEveryHalfSecondAlongTheCostMatrixToThePlayer()
    {
        // Set before the first Step, which is where Start runs for every MonoBehaviour.
        level.Follower.GetComponent<FollowerEnemy>().StartX = 10;
        level.Follower.GetComponent<FollowerEnemy>().StartY = 1;
        int frame = 0;
        // The follower's position carries z = -1, so the loop compares against the player's cell
        // at that depth.
        for (; Position(level.Follower) != new Vector3(1, 1, -1); frame++)
        {
            Assert.True(frame < 600, "the follower never reached the player");
            Engine.Step();
            Vector3 at = Position(level.Follower);
            Assert.True(gameManager.CanMove(Mathf.RoundToInt(at.x), Mathf.RoundToInt(at.y)));
        }
        // 11 steps from (10, 1), the shortest way round the wall at (6, 1).
        Assert.InRange(frame, 11 * 30, 11 * 32);
    }

    [Fact]
    public void ContactTakesHitPoints_ShownOnTheHudAndSaved()
    {
        // Three hit points minus 2 leaves the "HP: 1" checked below.
        level.Skeleton.GetComponent<SkeletonBehavior>().DamageDealt = 2;
        level.Skeleton.transform.position = Position(level.Player);
        Play("wait 0.1");
        Assert.Equal("HP: 1", gameManager.HealthText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Health", 0));
    }

    [Fact]
    public void LosingTheLastHitPointCostsALife_RefillsAndRespawns()
    {
        Reload(health: 1);
        // The player first slides to (5, 1), so the return to the start cell (1, 1) can be seen
        // 0.1 s after the check at (5, 1).
        Play("right", "wait 2");
        Hit();
        Assert.Equal(4, PlayerPrefs.GetInt("Lives", 0));
        Assert.Equal(3, PlayerPrefs.GetInt("Health", 0));
        Assert.Equal("HP: 3", gameManager.HealthText.text);
        Play("wait 0.1");
        Assert.Equal(new Vector3(5, 1, 0), Position(level.Player));
        Play("wait 0.1");
        Assert.Equal(new Vector3(1, 1, 0), Position(level.Player));
    }

    [Fact]
    public void LosingTheLastLifePlaysTheDeath_FadesAndStartsAgainWiped()
    {
        Reload(health: 1, lives: 1);
        Hit();
        // DeathState waits 1 s after HasDied. At 1.4 s the fade has begun but Level.Current is
        // still this level, and within one more second a new Level has been built.
        Play("wait 0.2");
        Animator animator = level.Player.GetComponent<Animator>();
        Assert.True(animator.enabled && animator.GetBool("HasDied"));
        Level dying = level;
        Play("wait 1.2");
        Assert.True(gameManager.FadeScreen.color.a > 0);
        Assert.Same(dying, Level.Current);
        Play("wait 1");
        Assert.NotSame(dying, Level.Current);
        Assert.False(PlayerPrefs.HasKey("Health") || PlayerPrefs.HasKey("Lives"));
    }

    [Fact]
    public void SavedHitPointsAndLivesAreReadAtStart()
    {
        Reload(health: 1, lives: 3);
        Play("wait 0.1");
        Assert.Equal("HP: 1", gameManager.HealthText.text);
        Hit();
        Assert.Equal(2, PlayerPrefs.GetInt("Lives", 0));
    }

    [Fact]
    public void BombDestroysNearEnemiesAfterItsFuse_ThenItself()
    {
        // The follower at (1, 3) is within 3 of the bomb dropped at (1, 1), while the skeleton at
        // (7, 1) is not.
        level.Follower.GetComponent<FollowerEnemy>().StartY = 3;
        level.Follower.GetComponent<FollowerEnemy>().StartX = 1;
        // The bomb has not gone off at 0.8 s but has by 1.1 s.
        Play("bomb", "wait 0.8");
        Assert.Contains(level.Follower, Engine.Objects);
        Play("wait 0.3");
        Assert.DoesNotContain(level.Follower, Engine.Objects);
        Assert.Contains(level.Skeleton, Engine.Objects);
        Assert.DoesNotContain(Engine.Objects, obj => obj.GetComponent<Bomb>() != null);
    }

    [Fact]
    public void FreezePickUpStopsTheEnemiesFiveSeconds_Once()
    {
        // The pickup is placed on the player's cell, and its sprite is cleared once it has been
        // taken.
        level.Pickup.transform.position = new Vector3(1, 1, 0);
        Play("wait 0.1");
        Assert.Null(level.Pickup.GetComponent<SpriteRenderer>().sprite);
        Vector3 skeletonAt = Position(level.Skeleton), followerAt = Position(level.Follower);
        // Moving the pickup away and back makes Touch report a fresh contact. After that, both
        // enemies are still unmoved 4.6 s in and have moved by 6.1 s.
        level.Pickup.transform.position = new Vector3(3, 4, 0);
        Play("wait 0.5");
        level.Pickup.transform.position = new Vector3(1, 1, 0);
        Play("wait 4");
        Assert.Equal(skeletonAt, Position(level.Skeleton));
        Assert.Equal(followerAt, Position(level.Follower));
        Play("wait 1.5");
        Assert.NotEqual(skeletonAt, Position(level.Skeleton));
        Assert.NotEqual(followerAt, Position(level.Follower));
    }

    [Fact]
    public void FinishTileFadesTheScreenHalfASecondLater()
    {
        // The finish tile is placed on the player. The fade is still 0 at 0.4 s and has started by
        // 0.8 s.
        level.Finish.transform.position = new Vector3(1, 1, 0);
        Play("wait 0.4");
        Assert.Equal(0, gameManager.FadeScreen.color.a);
        Play("wait 0.4");
        Assert.True(gameManager.FadeScreen.color.a > 0);
    }

    [Fact]
    public void CostMatrix_GoesRoundWalls_AndWallsOrCellsOutsideCostMoreThanAnyPath()
    {
        Assert.Equal(0, gameManager.FindCostMovementMatrix(1, 1));
        // There is no way through the wall at (6, 1), so the path goes down to row 2, along it and
        // back up: 1 + 6 + 1 = 8.
        Assert.Equal(8, gameManager.FindCostMovementMatrix(7, 1));
        Assert.Equal(int.MaxValue, gameManager.FindCostMovementMatrix(6, 1));
        Assert.Equal(int.MaxValue, gameManager.FindCostMovementMatrix(-1, 1));
        // The matrix is rebuilt for the player's new cell, so (5, 1) now costs 0.
        Play("right", "wait 2");
        Assert.Equal(0, gameManager.FindCostMovementMatrix(5, 1));
    }

    [Fact]
    public void DamageCooldown_AbsorbsAnotherHitWithinOneSecond()
    {
        Play("wait 0.1");
        Hit();
        // The second hit comes 0.5 s after the first and leaves HP at 2. The third comes 1.1 s
        // after the first and lands.
        Play("wait 0.5");
        Hit();
        Assert.Equal("HP: 2", gameManager.HealthText.text);
        Play("wait 0.6");
        Hit();
        Assert.Equal("HP: 1", gameManager.HealthText.text);
    }

    [Fact]
    public void Bomb_AtMostNumberOfBombs_AndAnEnemyExactlyExplosionRadiusAwaySurvives()
    {
        FollowerEnemy follower = level.Follower.GetComponent<FollowerEnemy>();
        // A cooldown this large keeps the follower on (3, 3) for the whole test.
        follower.MonsterMoveCooldown = 100;
        follower.StartX = 3;
        follower.StartY = 3;
        // (2, 2, -1) from the bomb: exactly 3.
        Play("bomb", "bomb", "bomb");
        // Three drops leave only two bombs in the scene.
        Assert.Equal(2, Engine.Objects.Count(obj => obj.GetComponent<Bomb>() != null));
        Play("wait 1.1");
        // After the fuse, the follower at a distance of exactly 3 is still in the scene.
        Assert.Contains(level.Follower, Engine.Objects);
    }
}
