/*
 * Records the screen position where the pointer goes down. On release it stores the drag vector in
 * direction, which Player reads each frame and resets to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Vector2 pointerDownPosition;
    public Vector2 direction;

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDownPosition = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Vector2 upPosition = eventData.position;
        // In screen pixels; the player clears it once read.
        direction = upPosition - pointerDownPosition;        
    }
}
