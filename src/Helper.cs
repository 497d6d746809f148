/*
 * Extension that looks through a GameObject's direct children only, not deeper descendants. It
 * returns the T component of the first child with the given tag, or null if no child has that tag.
 */
using UnityEngine;

public static class Helper
{
    public static T FindComponentInChildWithTag<T>(this GameObject parent, string tag) where T : Component
    {
        Transform t = parent.transform;
        foreach (Transform tr in t)
        {
            if (tr.tag == tag)
            {
                return tr.GetComponent<T>();
            }
        }
        return null;
    }
}
