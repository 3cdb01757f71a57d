/*
 * When the animator leaves the state this behaviour is attached to, it finds the tagged player and
 * starts its fade-out and game over.
 */
using UnityEngine;

public class PlayerDeathScript : StateMachineBehaviour
{
    private Player player;
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        player.FadeOut();
        
    }
}
