/*
 * Counts time since the bomb spawned. Once more than Fuse seconds have passed, it destroys every
 * object tagged Inimigo that is closer than ExplosionRadius, then destroys the bomb itself.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    private float currentTime;
    public float Fuse = 1f;
    
    public float ExplosionRadius = 3.0f;
    
    private void Explode()
    {
        Debug.Log("Bomb has exploded.");
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Inimigo");

        foreach (GameObject enemy in enemies)
        {
            Vector3 bombPosition = this.gameObject.transform.position;
            Vector3 enemyPosition = enemy.transform.position;
            Debug.Log("Enemy distance." + Vector3.Distance(bombPosition, enemyPosition));

            // The check is strictly closer, so with the default radius an enemy exactly 3.0 units
            // away survives.
            if (Vector3.Distance(bombPosition, enemyPosition) < ExplosionRadius) {
                Destroy(enemy);
                Debug.Log("Enemy destroyed.");
            }
        }

        Destroy(this.gameObject);
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime;

        // Destroy takes effect at the end of the frame, so Update does not run again and Explode
        // runs only once.
        if (currentTime > Fuse)
        {
            Explode();
        }
    }
}
