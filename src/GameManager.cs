using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Level manager on the Grid object: the maze and its open cells, the chasing enemy's cost
/// matrix, the HUD, the fade and the restart.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// '#' is a wall and '.' an open cell, read as Maze[y][x]: the first row is y = 0.
    /// </summary>
    public string[] Maze = {
        "############",
        "#.....#....#",
        "#..........#",
        "#.###..###.#",
        "#...#..#...#",
        "###.#.##.#.#",
        "#...#....#.#",
        "#.#.####.#.#",
        "#.#....#.#.#",
        "#.####.#.#.#",
        "#......#...#",
        "############",
    };

    public int startX = 1;
    public int startY = 1;

    //HUD
    public Text HealthText;
    public SpriteRenderer FadeScreen;
    private bool fading;

    //Cost Matrix
    private int[,] costMatrix;
    private int costPlayerX;
    private int costPlayerY;

    void Update()
    {
        // Clear to black in about one second.
        if (fading)
        {
            FadeScreen.color = new Color(0, 0, 0, Mathf.Min(1f, FadeScreen.color.a + Time.deltaTime));
        }
    }

    public bool CanMove(int x, int y)
    {
        return y >= 0 && y < Maze.Length && x >= 0 && x < Maze[y].Length && Maze[y][x] != '#';
    }

    public bool CanMove(Vector2Int position)
    {
        return CanMove(position.x, position.y);
    }

    /// <summary>
    /// Steps from (x, y) to the player's cell through open cells; a wall, a cell outside the maze
    /// or one with no path gives int.MaxValue.
    /// </summary>
    public int FindCostMovementMatrix(int x, int y)
    {
        Vector3 playerPosition = GameObject.FindGameObjectWithTag("Player").transform.position;
        int playerX = Mathf.RoundToInt(playerPosition.x);
        int playerY = Mathf.RoundToInt(playerPosition.y);

        // Found again only when the player has changed cell.
        if (costMatrix == null || playerX != costPlayerX || playerY != costPlayerY)
        {
            costPlayerX = playerX;
            costPlayerY = playerY;
            costMatrix = new int[Maze.Length, Maze[0].Length];
            for (int i = 0; i < Maze.Length; i++)
            {
                for (int j = 0; j < Maze[0].Length; j++)
                {
                    costMatrix[i, j] = int.MaxValue;
                }
            }

            // Breadth-first from the player's cell.
            Queue<Vector2Int> cells = new Queue<Vector2Int>();
            costMatrix[playerY, playerX] = 0;
            cells.Enqueue(new Vector2Int(playerX, playerY));
            while (cells.Count > 0)
            {
                Vector2Int cell = cells.Dequeue();
                Vector2Int[] neighbours = {
                    new Vector2Int(cell.x - 1, cell.y), new Vector2Int(cell.x + 1, cell.y),
                    new Vector2Int(cell.x, cell.y - 1), new Vector2Int(cell.x, cell.y + 1)
                };
                foreach (Vector2Int next in neighbours)
                {
                    if (CanMove(next) && costMatrix[next.y, next.x] == int.MaxValue)
                    {
                        costMatrix[next.y, next.x] = costMatrix[cell.y, cell.x] + 1;
                        cells.Enqueue(next);
                    }
                }
            }
        }

        return CanMove(x, y) ? costMatrix[y, x] : int.MaxValue;
    }

    public void HealthUpdate(int hitPoints)
    {
        HealthText.text = "HP: " + hitPoints;
    }

    public void FadeOut()
    {
        fading = true;
    }

    public void LooseGame()
    {
        SceneManager.LoadScene(0);
    }
}
