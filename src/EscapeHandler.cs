using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Connected handlers form a stack; the back key reaches only the last connected one.
/// </summary>
public class EscapeHandler : MonoBehaviour
{
    private static readonly List<EscapeHandler> connected = new List<EscapeHandler>();

    public Action OnEscape { get; set; }

    public void Connect()
    {
        connected.Remove(this);
        connected.Add(this);
    }

    public void Disconnect()
    {
        connected.Remove(this);
    }

    private void Update()
    {
        // Destroyed handlers are skipped, so a handler left from an unloaded scene blocks nothing.
        if (Input.GetKeyDown(KeyCode.Escape) && connected.LastOrDefault(h => h) == this)
            OnEscape?.Invoke();
    }
}
