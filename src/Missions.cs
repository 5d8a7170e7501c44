/*
 * Mission table deserialized by ResourceManager from the Game/Missions text resource into an array
 * of MissionInfo records.
 */
using UnityEngine;
using System;

public class Missions
{
    public class MissionInfo
    {
        public int    Id;
        public string Type;
        public string Description;
        public int    IntParam;
        public string StringParam;
        public int    Difficulty;
        public string Faction;
        public bool   SingleRun;
        public string Notes; // annotation
        public bool   DevOnly; // only included for internal/testing builds
    }

    public static Missions Load()
    {
        return ResourceManager.DeserializeFromTextFile<Missions>("Game/Missions");
    }

    public MissionInfo[] List;
}
