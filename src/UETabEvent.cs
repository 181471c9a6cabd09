/*
 * A serializable event that passes one int to listeners assigned in the Inspector.
 */
using UnityEngine.Events;
using System;

[Serializable]
public class UETabEvent : UnityEvent<int>{}
