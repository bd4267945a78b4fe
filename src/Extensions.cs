/*
 * Finds a descendant with the given name at any depth below the parent, and returns null when
 * nothing matches.
 */
using UnityEngine;

public static class Extensions
{
    public static Transform FindDeepChild(this Transform aParent, string aName ) {
        Transform resultTransform = aParent.Find(aName);
        if (resultTransform != null) {
            return resultTransform;
        }
        // Direct children are checked before this recursion, so a shallow match wins over a deeper
        // one under an earlier sibling.
        foreach(Transform child in aParent) {
            resultTransform = child.FindDeepChild(aName);

            if(resultTransform != null) {
                return resultTransform;
            }
        }
        return null;
    }
}
