using System;
using System.Collections.Generic;
using UnityEngine;

namespace PC.Citizens
{
    [Serializable]
    public class PCDataCitizenTribesTuple
    {
        public string ID;
        public string NameKey;
        public string DescriptionKey;
        public string DefaultLeader;

        /// <summary>
        /// Leaders besides the default one the tribe can choose from.
        /// </summary>
        public List<string> LeadersPool = new List<string>();
        public List<string> TraitsList = new List<string>();

        /// <summary>
        /// Two ideology IDs, each with its level; level 2 is radical.
        /// </summary>
        public List<(string, int)> Ideologies = new List<(string, int)>();
    }

    /// <summary>
    /// A tribe's data and emblem.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Citizens/CitizenTribe", fileName = "PCCitizenTribeAsset")]
    public class PCCitizenTribeAsset : ScriptableObject
    {
        public PCDataCitizenTribesTuple Data;
        [SerializeField] private Sprite EmblemIcon;

        public Sprite GetEmblemIcon => EmblemIcon;
    }
}
