/*
 * Runs an assigned callback when clicked, and does nothing while none is assigned.
 */
using System;

using UnityEngine;

using Default.Utils;

public class ClickableObject : MonoBehaviour, IClickableObject
{
    public Action OnClickAction;

    public void OnClick()
    {
        if (OnClickAction != null)
        {
            OnClickAction();
        }
    }
}
