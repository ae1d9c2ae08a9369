/*
 * Defines a leader asset's data, namely its ID, the ID of the actor who plays it and its trait
 * IDs, plus the set of these assets. The citizen manager links ActorID to the actor whose Data.ID
 * matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PC.Citizens
{
    [Serializable]
    public class PCDataCitizenLeadersTuple
    {
        public string ID;
        public string ActorID;
        public List<string> TraitsList = new List<string>();
    }

    /// <summary>
    /// A tribe leader, played by an actor.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Citizens/CitizenLeader", fileName = "PCCitizenLeaderAsset")]
    public class PCCitizenLeaderAsset : ScriptableObject
    {
        public PCDataCitizenLeadersTuple Data;
    }

    public class PCCitizenLeadersAssetSet : PCAssetSet<PCCitizenLeaderAsset>
    {
    }
}
