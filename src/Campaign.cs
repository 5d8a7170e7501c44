/*
 * Campaign data deserialized from the Game/Campaign text resource, a dictionary of CampaignInfo
 * entries keyed by string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Campaign
{
    public class CampaignInfo
    {
        public string Warlord;
        public int Story;
        public int Step;
        public string Portrait;
        public string Unlock;

        public string Dialogue
        {
            // Example: Warlord "orc", Story 7, Step 3 gives "STR_STORY_ORC_007_03"; story is
            // padded to three digits and step to two.
            get { return "STR_STORY_"+Warlord.ToUpper()+"_"+Story.ToString("D3")+"_"+Step.ToString("D2"); }
        }
    }

    public static Campaign Load()
    {
        return ResourceManager.DeserializeFromTextFile<Campaign>("Game/Campaign");
    }

    public Dictionary<string,CampaignInfo> List;
}
