using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel;

public class ParkInfo : ScriptableObject
{
    [Serializable]
    public class ParkSaveInfo
    {
        public string Name;
        public bool IsBuyed;
        public long DoublerStartTime;
    }

    /// <summary>
    /// A localization key.
    /// </summary>
    public string Title;
    public Sprite IconSprite;
    public Sprite BackgroundSprite;
    public long Price;
    public LevelInfo OpenAfterLevel;
    public bool IsEditorPark;
    public string LevelCreatedTitle;
    [SerializeField]
    private LevelInfo[] levels;
    /// <summary>
    /// The template of an editor park's levels.
    /// </summary>
    public LevelInfo EditorLevel;

    private LevelInfo[] cachedLevels;

    /// <summary>
    /// The park's levels with their ParkInfo set; an editor park has the player's created levels
    /// plus one empty slot. Kept until ResetCachedLevels.
    /// </summary>
    public LevelInfo[] Levels
    {
        get
        {
            if (cachedLevels == null)
            {
                if (IsEditorPark)
                {
                    var list = new List<LevelInfo>();
                    foreach (var created in PlayerData.CreatedLevels)
                    {
                        list.Add(CreateEditorLevel(created.Title, created));
                    }
                    list.Add(CreateEditorLevel(EditorLevel.name, new LevelInfo.LevelInfoCreated()));
                    cachedLevels = list.ToArray();
                }
                else
                {
                    cachedLevels = levels;
                }
                foreach (var level in cachedLevels)
                {
                    level.ParkInfo = this;
                }
            }
            return cachedLevels;
        }
    }

    private LevelInfo CreateEditorLevel(string levelName, LevelInfo.LevelInfoCreated created)
    {
        var level = ScriptableObject.CreateInstance<LevelInfo>();
        level.name = levelName;
        level.Nodes = EditorLevel.Nodes;
        level.Blocks = EditorLevel.Blocks;
        level.CorrectWay = EditorLevel.CorrectWay;
        level.ShowHintButton = EditorLevel.ShowHintButton;
        level.IsEditorLevel = EditorLevel.IsEditorLevel;
        level.IsInGameEditorLevel = EditorLevel.IsInGameEditorLevel;
        level.SceneName = string.IsNullOrEmpty(created.ScneneName) ? EditorLevel.SceneName : created.ScneneName;
        level.CreatedInfo = created;
        return level;
    }

    public void ResetCachedLevels()
    {
        cachedLevels = null;
    }

    public ParkSaveInfo GetSaveInfo()
    {
        return PlayerData.GetParkSaveInfo(name);
    }

    /// <summary>
    /// The sum of the completed levels' coins per second, without the doubler.
    /// </summary>
    public float GetCoinsPerSeconds()
    {
        float cps = 0;
        foreach (var level in Levels)
        {
            if (level.GetSaveInfo().IsCompleted)
            {
                cps += level.CoinsPerSecond;
            }
        }
        return cps;
    }

    public void SetDoublerActivated()
    {
        GetSaveInfo().DoublerStartTime = Constants.Timestamp;
    }

    public long GetDoublerStartTime()
    {
        return GetSaveInfo().DoublerStartTime;
    }

    public bool IsDoublerActivated()
    {
        return GetDoublerStartTime() + Constants.TimeToDoubleCoinsAfterVideo > Constants.Timestamp;
    }
}
