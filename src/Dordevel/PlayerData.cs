using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// The player's saved state: coins, hints, triggers, park and level records and created levels.
    /// </summary>
    public static class PlayerData
    {
        private const string Key = "PlayerData";
        private const string TriggerPrefix = "Trigger_";

        [Serializable]
        private class SaveData
        {
            public long Coins;
            public float CoinsRemainder;
            public int HintsCount = 3;
            public long SaveTime;
            public List<LevelInfo.LevelSaveInfo> Levels = new List<LevelInfo.LevelSaveInfo>();
            public List<ParkInfo.ParkSaveInfo> Parks = new List<ParkInfo.ParkSaveInfo>();
            public List<LevelInfo.LevelInfoCreated> CreatedLevels = new List<LevelInfo.LevelInfoCreated>();
        }

        private static SaveData data = new SaveData();
        private static float secondsToIncome;

        public static event Action<long> OnCoinsChanged;

        public static long Coins
        {
            get { return data.Coins; }
            set
            {
                if (data.Coins == value) return;
                data.Coins = value;
                if (OnCoinsChanged != null) OnCoinsChanged(value);
            }
        }

        public static int HintsCount
        {
            get { return data.HintsCount; }
            set { data.HintsCount = value; }
        }

        public static List<LevelInfo.LevelInfoCreated> CreatedLevels { get { return data.CreatedLevels; } }

        /// <summary>
        /// Replaces the state with the saved one and credits the income of the time since the save.
        /// </summary>
        public static void Init()
        {
            data = PlayerPrefs.HasKey(Key) ? JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString(Key)) : new SaveData();
            secondsToIncome = 0;
            foreach (var park in ServiceLocator.Instance.ResourceLoader.GetParksCollection())
            {
                park.ResetCachedLevels();
            }
            if (data.SaveTime > 0)
            {
                AddIncome(Mathf.Max(0, Constants.Timestamp - data.SaveTime));
            }
        }

        public static void Save()
        {
            data.SaveTime = Constants.Timestamp;
            PlayerPrefs.SetString(Key, JsonUtility.ToJson(data));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Called every frame with its unscaled seconds; credits the income once per whole second.
        /// </summary>
        public static void UpdateIncome(float deltaTime)
        {
            secondsToIncome += deltaTime;
            var seconds = Mathf.Floor(secondsToIncome);
            if (seconds < 1) return;
            secondsToIncome -= seconds;
            AddIncome(seconds);
        }

        /// <summary>
        /// Credits the parks' income of the given seconds that end now; a park's doubler raises the
        /// part of them that it covers. The fraction of a coin is kept for the next time.
        /// </summary>
        private static void AddIncome(float seconds)
        {
            double income = data.CoinsRemainder;
            foreach (var park in ServiceLocator.Instance.ResourceLoader.GetParksCollection())
            {
                long doublerLeft = park.GetDoublerStartTime() + Constants.TimeToDoubleCoinsAfterVideo - Constants.Timestamp;
                var doubled = Mathf.Clamp(doublerLeft + seconds, 0, seconds);
                income += park.GetCoinsPerSeconds() * (seconds + doubled * (Constants.DoublerForParkVideo - 1));
            }
            var coins = (long)income;
            data.CoinsRemainder = (float)(income - coins);
            Coins += coins;
        }

        /// <summary>
        /// Returns the stored value (0 when unset) and stores the new one.
        /// </summary>
        public static int CheckTrigger(string key, int value)
        {
            var stored = PlayerPrefs.GetInt(TriggerPrefix + key, 0);
            PlayerPrefs.SetInt(TriggerPrefix + key, value);
            return stored;
        }

        /// <summary>
        /// Adds a created level, or replaces the one with the same title.
        /// </summary>
        public static void SaveLevel(LevelInfo.LevelInfoCreated created)
        {
            var index = data.CreatedLevels.FindIndex(l => l.Title == created.Title);
            if (index >= 0)
            {
                data.CreatedLevels[index] = created;
            }
            else
            {
                data.CreatedLevels.Add(created);
            }
        }

        public static LevelInfo.LevelSaveInfo GetLevelSaveInfo(string name)
        {
            var info = data.Levels.Find(l => l.Name == name);
            if (info == null)
            {
                info = new LevelInfo.LevelSaveInfo { Name = name };
                data.Levels.Add(info);
            }
            return info;
        }

        public static ParkInfo.ParkSaveInfo GetParkSaveInfo(string name)
        {
            var info = data.Parks.Find(p => p.Name == name);
            if (info == null)
            {
                info = new ParkInfo.ParkSaveInfo { Name = name };
                data.Parks.Add(info);
            }
            return info;
        }
    }
}
