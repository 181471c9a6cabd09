/*
 * A button whose object the item classes show and hide; its click is wired to their handlers.
 */
using UnityEngine;

public class UEButton : MonoBehaviour
{
}
