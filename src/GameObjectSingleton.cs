/*
 * A scene component with one registered instance: Awake registers it as Instance and OnDestroy
 * clears it. Instance is null while none is awake; it never creates one. A second instance that
 * wakes while one is registered is destroyed.
 */
using UnityEngine;

public abstract class GameObjectSingleton<T> : GameObjectSingletonBase where T : GameObjectSingleton<T>
{
    private static T instance;

    public static T Instance => instance;

    public override bool AllowMultiInstance => false;

    public override void SetAsSingleton(bool set)
    {
        if (set)
        {
            instance = (T)this;
        }
        else if (instance == this)
        {
            instance = null;
        }
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != this && !AllowMultiInstance)
        {
            Destroy(gameObject);
            return;
        }

        SetAsSingleton(true);
    }

    protected virtual void OnDestroy()
    {
        SetAsSingleton(false);
    }
}
