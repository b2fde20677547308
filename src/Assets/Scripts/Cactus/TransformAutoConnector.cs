/*
 * After waiting for the end of the frame, reparents this object under the first descendant of Root
 * named ChildName, or logs a warning if there is none. The search gathers descendants depth-first
 * and leaves out Root itself.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class TransformAutoConnector : MonoBehaviour
{
    public Transform Root;
    public string ChildName;

	private IEnumerator Start ()
    {
        // Waiting until the end of the frame lets the search see children added or renamed during
        // this frame's updates.
        yield return new WaitForEndOfFrame();

        GameObject child = GetAllChildren(Root).Find(t => t.gameObject.name == ChildName);        
        if(child != null)
        {
            gameObject.transform.parent = child.transform;
        }
        else
        {
            Debug.LogWarning(Logs.Fmt("Child '{0}' not found on '{1}'", ChildName, Root.gameObject));
        }
	}

    private static void CollectChildren(Transform root, bool addRoot, List<GameObject> list)
    {
        if (root == null) return;

        if(addRoot)
        {
            list.Add(root.gameObject);
        }
        
        for (int i = 0; i < root.GetChildCount(); i++)
        {
            // Children are always added, so only the top-level call leaves out its own root. Each
            // parent is listed before its children.
            CollectChildren(root.GetChild(i), true, list);
        }
    }

    public static List<GameObject> GetAllChildren(Transform root)
    {
        var list = new List<GameObject>();
        CollectChildren(root, false, list);
        return list;
    }

}
