/*
 * Shows the player the next pieces of the level's correct track. It matches the player's nodes
 * against the start of CorrectWay, then instantiates up to three visible pieces chained from the
 * last matching node. The pieces stay in a shared static list until the player's track reaches the
 * hint's end or Reset destroys them. While any hint pieces exist, CanMakeHint blocks a new hint.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LevelHintController
{
    private const int HintSize = 3;

    /// <summary>
    /// Instantiated hint pieces in chain order. The end of the last piece is the target that
    /// CheckAndResetHint tests against.
    /// </summary>
    private static LinkedList<RollercoasterNode> hintNodes = new LinkedList<RollercoasterNode>(); 

    public static void Reset()
    {
        if (hintNodes == null)
            return;
        foreach (var o in hintNodes)
        {
            if (o != null && o.gameObject != null)
                Object.Destroy(o.gameObject);
        }
        hintNodes.Clear();
    }

    public static bool CanMakeHint(LevelInfo levelInfo, LinkedList<RollercoasterNode> nodes)
    {
        if (hintNodes.Count > 0)
            return false;
        // A CorrectWay with fewer than three entries never gets a hint.
        if (levelInfo.CorrectWay == null || levelInfo.CorrectWay.Length < HintSize)
            return false;

        return true;
    }
    
    static GameObject FindPrefabFor(string id)
    {
        if (ServiceLocator.Instance.ResourceLoader.HintPrefabs == null)
            return null;
        
        for (int i = 0; i < ServiceLocator.Instance.ResourceLoader.HintPrefabs.Length; ++i)
        {
            if (string.Equals(ServiceLocator.Instance.ResourceLoader.HintPrefabs[i].Id, id))
                return ServiceLocator.Instance.ResourceLoader.HintPrefabs[i].gameObject;
        }
        return null;
    }

    public static void CreateHint(LevelInfo levelInfo, LinkedList<RollercoasterNode> nodes, RollercoasterNode firstNode)
    {
        if (!CanMakeHint(levelInfo, nodes))
            return;

        var current = firstNode;

        int i = 0;
        // Walks the player's nodes while each id equals the part before '|' of the CorrectWay
        // entry at the same index. At the first mismatch it stops, so current ends as the last
        // matching node, or firstNode if none match.
        foreach (var o in nodes)
        {
            if (i < levelInfo.CorrectWay.Length && string.Equals(levelInfo.CorrectWay[i].Split('|')[0], o.Id))
            {
                current = o;
                i++;
            }
            else
            {
                break;
            }
        }

        // Only visible pieces count toward the limit. Entries whose second field is "1" are
        // created and chained but left inactive. For example, the remaining entries A, B|1, C, D
        // create four pieces and show A, C and D.
        for (int shown = 0, realIndex = i; realIndex < levelInfo.CorrectWay.Length && shown < HintSize; ++realIndex)
        {
            var parts = levelInfo.CorrectWay[realIndex].Split('|');
            string id = parts[0];
            bool isDirectionChanged = parts.Length > 1 && parts[1] == "1";
            var prefab = FindPrefabFor(id);
            var clone = Object.Instantiate(prefab);
            var component = clone.GetComponent<RollercoasterNode>();
            component.Init(current.GetEnd());
            hintNodes.AddLast(component);
            current = component;
            clone.SetActive(!isDirectionChanged);
            if (!isDirectionChanged)
                shown++;
        }
    }

    /// <summary>
    /// Clears the hint and returns true when the player's last non-pregenerated node ends within
    /// 0.1 units of the last hint piece's end, since sqrMagnitude 0.01 equals a distance of 0.1.
    /// </summary>
    public static bool CheckAndResetHint(LinkedList<RollercoasterNode> nodes)
    {
        if (hintNodes.Count == 0)
            return false;
        if (nodes.Count == 0)
            return false;
        var last = nodes.Last;
        // Trailing pregenerated nodes come from block splicing and are skipped, so only the
        // player's own placement can complete the hint.
        while (last != null && last.Value.IsPregeneratedNode)
            last = last.Previous;
        if (last == null)
            return false;
        
        if ((last.Value.GetEnd().position - hintNodes.Last.Value.GetEnd().position).sqrMagnitude < 0.01f)
        {
            Reset();
            return true;
        }
        return false;
    }
}
