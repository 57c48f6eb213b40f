using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Game-wide publish/subscribe by event type. Subscribers of a type are called in the order they
/// subscribed.
/// </summary>
public class Eventbus
{
    private static readonly Eventbus instance = new Eventbus();

    private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

    public static Eventbus Instance { get { return instance; } }

    public void Suscribe<T>(EventHandler<T> handler)
    {
        if (!handlers.TryGetValue(typeof(T), out var list))
        {
            list = new List<Delegate>();
            handlers[typeof(T)] = list;
        }
        list.Add(handler);
    }

    public void Unsuscribe<T>(EventHandler<T> handler)
    {
        if (handlers.TryGetValue(typeof(T), out var list))
        {
            list.Remove(handler);
        }
    }

    /// <summary>
    /// Delivers to the subscribers present when publishing starts; one that subscribes meanwhile
    /// gets the next event.
    /// </summary>
    public void Publish<T>(object sender, T e)
    {
        if (!handlers.TryGetValue(typeof(T), out var list))
        {
            return;
        }

        foreach (EventHandler<T> handler in list.ToList())
        {
            handler(sender, e);
        }
    }
}
