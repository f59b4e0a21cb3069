using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel;

public class LevelInfo : ScriptableObject
{
    [Serializable]
    public class RollercoasterNodeCount
    {
        public RollercoasterNode Node;
        public int Count;
        [NonSerialized]
        public int UsedCount;
    }

    /// <summary>
    /// A level built in the in-game editor, kept in PlayerData.
    /// </summary>
    [Serializable]
    public class LevelInfoCreated
    {
        public string Title;
        public string ScneneName;
        public string[] Nodes;
    }

    [Serializable]
    public class LevelSaveInfo
    {
        public string Name;
        public bool IsCompleted;
        public string[] Nodes;
        public int StarsCount;
        public bool[] StarCollected;
    }

    /// <summary>
    /// Pregenerated pieces laid end to end from StartPos and StartRotation.
    /// </summary>
    [Serializable]
    public class LevelBlock
    {
        public RollercoasterNode[] Nodes;
        [NonSerialized]
        public List<RollercoasterNode> GeneratedNodes;
        public Vector3 StartPos;
        public Vector3 StartRotation;
    }

    public RollercoasterNodeCount[] Nodes;
    public LevelBlock[] Blocks;
    public string[] CorrectWay;
    public Vector3[] StarPosition;
    public Vector3 EndNodePosition;
    public Vector3 EndNodeRotation;
    public string SceneName;
    public bool ShowHintButton;
    public bool IsEditorLevel;
    public bool IsInGameEditorLevel;
    /// <summary>
    /// Coins the level's park earns each second once the level is completed.
    /// </summary>
    public float CoinsPerSecond;
    public LevelInfoCreated CreatedInfo = new LevelInfoCreated();
    [NonSerialized]
    public ParkInfo ParkInfo;

    public void Reset()
    {
        foreach (var node in Nodes)
        {
            node.UsedCount = 0;
        }
    }

    /// <summary>
    /// The park's first level, a level after a completed one, or an in-game editor level.
    /// </summary>
    public bool IsUnlocked()
    {
        if (IsInGameEditorLevel)
        {
            return true;
        }
        var levels = ParkInfo.Levels;
        var index = Array.IndexOf(levels, this);
        return index == 0 || (index > 0 && levels[index - 1].GetSaveInfo().IsCompleted);
    }

    /// <summary>
    /// A created level's saved track is its CreatedInfo's, so opening it rebuilds the track.
    /// </summary>
    public LevelSaveInfo GetSaveInfo()
    {
        var info = PlayerData.GetLevelSaveInfo(name);
        if (IsInGameEditorLevel)
        {
            info.Nodes = CreatedInfo.Nodes;
        }
        return info;
    }
}
