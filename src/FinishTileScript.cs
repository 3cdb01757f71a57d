/*
 * When an object tagged Player enters this trigger, it calls FadeOut on the assigned GameManager
 * half a second later through a name-based Invoke.
 */
using UnityEngine;

public class FinishTileScript : MonoBehaviour
{
    [SerializeField]
    private GameManager GameManager;


    // Start is called before the first frame update
    void Start()
    {
        
    }


    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Player")
        {            
            Invoke("FadeOut", 0.5f);
        }
    }

    void FadeOut()
    {
        this.GameManager.FadeOut();
    }
}
