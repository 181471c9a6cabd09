/*
 * Holds the user profile and per-category live-state lists as one serializable object for saving
 * and cloud sync.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class CloudData 
{
    public UserData userData;
    /// <summary>
    /// These lists have no initializer, so they stay null until assigned or deserialized.
    /// </summary>
    public List<HeroLiveData> heroLiveDatas;
    public List<QuestLiveData> questLiveDatas;
    public List<DungeonLiveData> dungeonLiveDatas;
    public List<TreasureLiveData> treasureLiveDatas;
    public List<TrainingLiveData> trainingLiveDatas;
}
