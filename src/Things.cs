using UnityEngine;
using System.Collections.Generic;

/**
 * Thing identifiers
 */
public class Things
{
    /**
     * ThingInfo contains a collection of fields for the Thing
     */
    public class ThingInfo
    {
        public string Id;
        public string Prefab;
        public string Bundle;

        public string Category;

        public bool devOnly; // if true, this is only included when using developer tools

        /// <summary>
        /// String keys are built from Id in upper case, e.g. Id "rock" gives STR_THING_ROCK.
        /// </summary>
        public string Name // (future-proofing properties)
        {
            get { return "STR_THING_"+Id.ToUpper(); }
        }
        public string DescriptionForStandaloneUse // for using the thing outside the context of loading it
        {
            get { return "STR_THING_"+Id.ToUpper()+"_STANDALONE"; }
        }
    }

    /**
     * Retrieve the complete list of things
     */
    public static Things Load()
    {
        return ResourceManager.DeserializeFromTextFile<Things>("Game/Things");
    }

    /**
     * List of thing infos
     */
    public ThingInfo[] list;
}
