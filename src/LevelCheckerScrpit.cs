using UnityEngine;

/// <summary>
/// On the object tagged "Checker": saves the player's hit points and lives under the
/// PlayerPrefs keys that Player reads at start.
/// </summary>
public class LevelCheckerScrpit : MonoBehaviour
{
    public void UpdateHitPoints(int hitPoints)
    {
        PlayerPrefs.SetInt("Health", hitPoints);
    }

    public void UpdateLives(int lives)
    {
        PlayerPrefs.SetInt("Lives", lives);
    }
}
