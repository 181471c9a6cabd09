/*
 * Pairs one pop-up kind with the UI Image to show for it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable lets Unity save these public fields and edit them in inspector lists.
/// </summary>
[Serializable]
public class ImageMessage
{
    public ImageMessagePopType type;
    public Image image;

    /// <summary>
    /// Leaves type at its enum default and image null until assigned.
    /// </summary>
    public ImageMessage()
    {
    }
}
