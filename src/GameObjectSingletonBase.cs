/*
 * Base for scene components that declare whether multiple instances are allowed.
 */
using UnityEngine;

public abstract class GameObjectSingletonBase : MonoBehaviour 
{
    public abstract bool AllowMultiInstance { get; }
    public abstract void SetAsSingleton(bool set);

    protected GameObjectSingletonBase()
    {

    }
}
