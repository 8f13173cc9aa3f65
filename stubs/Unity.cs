// A plain stand-in for the Unity engine, not Unity: a GameObject holds components and calls their message methods
// by name, as the engine does. Only what Odin's Favor, its example and its tests call.
namespace UnityEngine;

using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class Behaviour
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
}

/// <summary>
/// Nothing here runs Start or Update by itself, unlike Unity. Callers drive them through
/// SendMessage.
/// </summary>
public class GameObject
{
    public string name;

    private readonly List<MonoBehaviour> _components = new List<MonoBehaviour>();

    public GameObject(string name) => this.name = name;

    public T AddComponent<T>() where T : MonoBehaviour, new()
    {
        T component = new T();
        _components.Add(component);
        Call(component, "Awake");
        return component;
    }

    public bool TryGetComponent<T>(out T component)
    {
        component = _components.OfType<T>().FirstOrDefault();
        return component != null;
    }

    // Like the engine's Start and frames, a disabled component isn't called.
    public void SendMessage(string methodName)
    {
        foreach (MonoBehaviour component in _components.Where(c => c.enabled).ToList()) Call(component, methodName);
    }

    private static void Call(MonoBehaviour component, string methodName) =>
        component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(component, null);
}
