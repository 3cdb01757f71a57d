/*
 * Runs a one-time freeze. The first time the player touches this trigger, it sends ToggleFreeze to
 * every active GameObject and hides the parent's sprite. Five seconds later it sends ToggleFreeze
 * again, so each receiver flips back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TimerScript : MonoBehaviour
{
    private bool hasBeenActivated = false;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && !this.hasBeenActivated)
        {
            this.hasBeenActivated = true;
            
            var allObjects = GameObject.FindObjectsOfType<GameObject>();
            for (int i = 0; i < allObjects.Length; i++)
            {
                try
                {
                    // DontRequireReceiver lets objects that lack ToggleFreeze ignore the message.
                    allObjects[i].SendMessage("ToggleFreeze", SendMessageOptions.DontRequireReceiver);
                }
                catch
                {

                }
            }

            // The trigger stays active, and hasBeenActivated keeps later touches from starting
            // another freeze.
            this.gameObject.transform.parent.gameObject.GetComponent<SpriteRenderer>().sprite = null;

            StartCoroutine(EndFreeze());
            
        }
    }
    IEnumerator EndFreeze()
    {
        yield return new WaitForSeconds(5f);

        var allObjects = GameObject.FindObjectsOfType<GameObject>();
        for (int i = 0; i < allObjects.Length; i++)
        {
            try
            {
                allObjects[i].SendMessage("ToggleFreeze", SendMessageOptions.DontRequireReceiver);
            }
            catch
            {

            }
        }

    }
}
