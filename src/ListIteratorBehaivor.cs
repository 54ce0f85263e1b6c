using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Round-robin cursor over a pool of components: next takes the following element, nextInactive
/// the following one that is not in use (the plain next when all are busy).
/// </summary>
public class ListIteratorBehaivor<T> where T : Component
{
    public List<T> list;
    private int index = -1;

    public ListIteratorBehaivor()
    {
        list = new List<T>();
    }

    public ListIteratorBehaivor(List<T> list)
    {
        this.list = list ?? new List<T>();
    }

    public int count => list.Count;

    public T next
    {
        get
        {
            if (list.Count == 0) return null;
            index = (index + 1) % list.Count;
            return list[index];
        }
    }

    public T nextInactive
    {
        get
        {
            for (int i = 1; i <= list.Count; i++)
            {
                int j = (index + i) % list.Count;
                if (!InUse(list[j]))
                {
                    index = j;
                    return list[j];
                }
            }
            return next;
        }
    }

    /// <summary>A bullet is in use until it clears its IsActive flag; other elements while their object is active.</summary>
    private static bool InUse(T item)
    {
        if (item is Game.BulletBase bullet) return bullet.IsActive;
        return item.gameObject.activeSelf;
    }
}
