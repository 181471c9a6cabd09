/*
 * Serializable holder, so a single Sprite can be assigned in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public class ThemeSprite
{
    public Sprite sprite;
}
