using System;
using System.Collections.Generic;
using UnityEngine;

namespace PC.LevelGenerator
{
    [Serializable]
    public class PCDataLevelGeneratorTuple
    {
        public string ID;
    }

    /// <summary>
    /// A generated map's rules: how many sections it has and the map squares they are drawn from.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/LevelGenerator/MapRuleset", fileName = "PCMapRulesetAsset")]
    public class PCMapRulesetAsset : ScriptableObject
    {
        public PCDataLevelGeneratorTuple Data;
        public int SectionsCount;
        public List<PCMapSquareAsset> MapSquares = new List<PCMapSquareAsset>();
    }

    [CreateAssetMenu(menuName = "PC/LevelGenerator/MapRulesetSet", fileName = "PCMapRulesetAssetSet")]
    public class PCMapRulesetAssetSet : PCAssetSet<PCMapRulesetAsset>
    {
    }

    /// <summary>
    /// A piece of generated map; its ID is the name of the scene that holds it.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/LevelGenerator/MapSquare", fileName = "PCMapSquareAsset")]
    public class PCMapSquareAsset : ScriptableObject
    {
        public PCDataLevelGeneratorTuple Data;
    }
}
