/*
 * Base of every item a UEListContainer creates; the container hands it to the list's update
 * callback, which casts it to the concrete item type.
 */
using UnityEngine;

public class UEListComponent : MonoBehaviour
{
}
