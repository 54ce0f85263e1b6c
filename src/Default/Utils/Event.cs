/*
 * Serializable subclasses of UnityEvent with one, two or three arguments, usable as fields shown
 * in the Inspector.
 */
using System;

namespace Default.Utils
{
    [Serializable]
    public class Event<T> : UnityEngine.Events.UnityEvent<T>
    {
    }

    [Serializable]
    public class Event<T, K> : UnityEngine.Events.UnityEvent<T, K>
    {
    }

    [Serializable]
    public class Event<T, K, M> : UnityEngine.Events.UnityEvent<T, K, M>
    {
    }
}
