/*
 * A serializable event that passes a bool to listeners assigned in the Inspector.
 */
using UnityEngine.Events;
using System;

[Serializable]
public class UESwitchEvent : UnityEngine.Events.UnityEvent<bool>{}
