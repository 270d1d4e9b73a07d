using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookups over an object's children, which find inactive children too.
/// </summary>
public class XUtility
{
    /// <summary>
    /// Every transform below root, at any depth; root itself is not in the list.
    /// </summary>
    public static List<Transform> FindAllChildren(Transform root)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            children.Add(child);
            children.AddRange(FindAllChildren(child));
        }
        return children;
    }

    /// <summary>
    /// The direct child of parent with this name, or null.
    /// </summary>
    public static GameObject FindGameObjectInChildren(GameObject parent, string name)
    {
        Transform child = parent.transform.Find(name);
        if (child == null)
        {
            return null;
        }
        return child.gameObject;
    }

    /// <summary>
    /// The object with this name below parent at any depth, or null (also for no parent, as when
    /// the scene has no UI). Nearer levels are searched first, so a panel is found before a deeper
    /// object of the same name.
    /// </summary>
    public static GameObject FindGameObjectInChildrenRecursively(GameObject parent, string name)
    {
        if (parent == null)
        {
            return null;
        }
        Queue<Transform> open = new Queue<Transform>();
        open.Enqueue(parent.transform);
        while (open.Count > 0)
        {
            Transform current = open.Dequeue();
            for (int i = 0; i < current.childCount; i++)
            {
                Transform child = current.GetChild(i);
                if (child.name == name)
                {
                    return child.gameObject;
                }
                open.Enqueue(child);
            }
        }
        return null;
    }

    public static T FindOrCreateComponent<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// Shows or hides every renderer of go and of its children; the objects stay active, so their
    /// scripts keep running.
    /// </summary>
    public static void SetVisibleRecursively(GameObject go, bool visible)
    {
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = visible;
        }
    }
}
