/*
 * Declares a launch counter and public save and load methods for level and health; every one of
 * these bodies is empty.
 */
using UnityEngine;

using System.Runtime.Serialization.Formatters.Binary;

public class DataManager : MonoBehaviour
{
    private int timesLaunched;

    private void Awake()
    {

    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SaveLevel()
    {

    }

    public void SaveHealth()
    {

    }

    public void LoadLevel()
    {

    }
    public void LoadHealth()
    {

    }
}
