/*
 * Builds level content from a LevelInfo and its save data: the star objects, the player's saved
 * track nodes and the pregenerated track blocks. It can later splice a block onto the player's
 * track once that track reaches the block's start. GenerateBlocks fills each block's
 * GeneratedNodes, which CheckNodeConnectedWithBlock then reads, so it has to run first.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LevelGenerator
{
    /// <summary>
    /// Creates one star per StarPosition entry and returns a list with the same indices, holding
    /// null where the save marks that star as collected. Collected stars are still created and left
    /// in the scene with their collected look.
    /// </summary>
    public static List<GameObject> GenerateStars(LevelInfo levelInfo)
    {
        List<GameObject> list = new List<GameObject>();
        var saveInfo = levelInfo.GetSaveInfo();
        if (levelInfo.StarPosition != null)
        {
            for (int i = 0; i < levelInfo.StarPosition.Length; i++)
            {
                GameObject star = Object.Instantiate(ServiceLocator.Instance.ResourceLoader.StarPrefab);
                star.transform.position = levelInfo.StarPosition[i];
                // A null or shorter save array counts as not collected. For example, three
                // positions with StarCollected [true] give the list [null, star, star].
                if (saveInfo.StarCollected != null && saveInfo.StarCollected.Length > i && saveInfo.StarCollected[i])
                {
                    list.Add(null);
                    star.GetComponent<StarController>().IsCollected = true;
                }
                else
                {
                    star.GetComponent<StarController>().IsCollected = false;
                    list.Add(star);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// For each saved node id, in save order, finds the first level node with that id and passes it
    /// to the callback with true. Saved ids with no match are skipped without a call.
    /// </summary>
    public static void GenerateNodes(LevelInfo levelInfo, System.Action<RollercoasterNode, bool> onNodeCreated)
    {
        var saveInfo = levelInfo.GetSaveInfo();
        if (saveInfo.Nodes != null)
        {
            for (int i = 0; i < saveInfo.Nodes.Length; i++)
            {
                for (int j = 0; j < levelInfo.Nodes.Length; j++)
                {
                    if (levelInfo.Nodes[j].Node.Id.Equals(saveInfo.Nodes[i]))
                    {
                        onNodeCreated.Invoke(levelInfo.Nodes[j].Node, true);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first hint prefab whose Id equals id by ordinal comparison, or null when there
    /// is no prefab array or no match.
    /// </summary>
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

    /// <summary>
    /// For each block that has nodes, instantiates copies of them in order, marks them pregenerated
    /// and chains them end to start, beginning at the block's StartPos and StartRotation.
    /// </summary>
    public static void GenerateBlocks(LevelInfo levelInfo)
    {
        if (levelInfo.Blocks == null || levelInfo.Blocks.Length == 0)
            return;
        for (int i = 0; i < levelInfo.Blocks.Length; ++i)
        {
            if (levelInfo.Blocks[i].Nodes == null || levelInfo.Blocks[i].Nodes.Length == 0)
                continue;
            levelInfo.Blocks[i].GeneratedNodes = new List<RollercoasterNode>();
            var startPos = levelInfo.Blocks[i].StartPos;
            var startRot = levelInfo.Blocks[i].StartRotation;
            for (int j = 0; j < levelInfo.Blocks[i].Nodes.Length; ++j)
            {
                var nodeGo = Object.Instantiate(levelInfo.Blocks[i].Nodes[j].gameObject);
                var node = nodeGo.GetComponent<RollercoasterNode>();
                node.IsPregeneratedNode = true;
                levelInfo.Blocks[i].GeneratedNodes.Add(node);
                node.transform.position = startPos;
                node.transform.eulerAngles = startRot;
                // The next copy starts where this one ends, which keeps the block's pieces joined.
                startPos = node.GetEnd().position;
                startRot = node.GetEnd().eulerAngles;
                // The flag is true for every fifth piece within the block, at indices 0, 5, 10 and
                // so on.
                node.Finalize(j % 5 == 0);
            }
        }
    }

    /// <summary>
    /// If the end of the last node in the list lies within 0.1 units of a block's StartPos, links
    /// and appends all of that block's generated nodes. Only the first matching block is used. The
    /// list must not be empty.
    /// </summary>
    public static void CheckNodeConnectedWithBlock(LevelInfo levelInfo, LinkedList<RollercoasterNode> nodes)
    {
        if (levelInfo.Blocks == null || levelInfo.Blocks.Length == 0)
            return;

        for (int i = 0; i < levelInfo.Blocks.Length; ++i)
        {
            if (levelInfo.Blocks[i].Nodes == null || levelInfo.Blocks[i].Nodes.Length == 0)
                continue;

            if ((nodes.Last.Value.GetEnd().position - levelInfo.Blocks[i].StartPos).magnitude < 0.1f)
            {
                for (int j = 0; j < levelInfo.Blocks[i].GeneratedNodes.Count; ++j)
                {
                    nodes.Last.Value.SetNextNode(levelInfo.Blocks[i].GeneratedNodes[j]);
                    nodes.AddLast(levelInfo.Blocks[i].GeneratedNodes[j]);
                    // Here the flag counts over the whole list rather than the block. For example,
                    // with four nodes on the track, the first appended node makes the count 5 and
                    // gets true.
                    nodes.Last.Value.Finalize(nodes.Count % 5 == 0);
                }
                break;
            }
        }
    }
}
