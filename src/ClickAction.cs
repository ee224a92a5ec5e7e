/*
 * Raises onClicked on each pointer click; nothing happens when no handler is subscribed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickAction : MonoBehaviour, IPointerClickHandler
{
    public event Action onClicked;
    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClicked != null)
        {
            onClicked();
        }
    }
}
