/*
 * The first instance to run Awake becomes Instance and survives scene loads; any later one
 * destroys its whole GameObject. Instance throws until an Awake has run, and subclasses that
 * override Awake must call this one.
 */
using System;
using UnityEngine;

public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T singleton;

    public static T Instance
    {
        get
        {
            if(singleton == null)
                throw new Exception("Not instantiated");

            return singleton;
        }
    }

    protected virtual void Awake()
    {
        if(singleton == null)
        {
            DontDestroyOnLoad(gameObject);
            singleton = this as T;
        }
        else
            Destroy(gameObject);
    }
}
