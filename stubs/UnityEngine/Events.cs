// Stand-in for the Unity engine (UnityEngine.dll): UnityAction delegates and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

public delegate void UnityAction<T0>(T0 arg0);

public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

/// <summary>Runtime listeners only; they are not serialized, so a clone starts with none.</summary>
public class UnityEvent
{
    private readonly List<UnityAction> _listeners = new List<UnityAction>();

    public void AddListener(UnityAction call) => _listeners.Add(call);

    public void RemoveAllListeners() => _listeners.Clear();

    public void Invoke()
    {
        foreach (var listener in _listeners.ToArray())
        {
            listener();
        }
    }
}
