/*
 * Keeps the rulesets plus the seed and ruleset of the current generated map. It turns the loader's
 * sections into a comma-separated save string and back again. The loader is created on first
 * access and reads the current seed and ruleset through this manager.
 */
using System.Collections.Generic;
using System.Linq;
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.LevelGenerator
{
    /// <summary>
    /// The map rulesets and the ruleset and seed of the generated map in use.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/LevelGenerator/LevelGeneratorManager", fileName = "PCLevelGeneratorManager")]
    public class PCLevelGeneratorManager : PCManagerWithState<PCLevelGeneratorManagerState>, IModableManager
    {
        public PCMapRulesetAssetSet MapRulesetSet;

        private PCLevelGeneratorLoader Loader;

        public int CurrentBaseSeed { get; set; }
        public PCMapRulesetAsset CurrentMapRulesetAsset { get; set; }
        public PCLevelGeneratorLoader LevelGeneratorLoader => Loader ??= new PCLevelGeneratorLoader(this);

        /// <summary>
        /// The IDs of the placed map squares, in section order.
        /// </summary>
        public string GenerateMapSquaresSaveData(VMGameSaveCommand saveCommand) =>
            string.Join(",", LevelGeneratorLoader.TerrainSections.Select(s => s.MapSquareAsset ? s.MapSquareAsset.Data.ID : ""));

        public List<PCLevelGeneratorLoader.SectionData> GetMapSquaresFromSaveData(string data)
        {
            // Squares from every ruleset are searched, not only the current one.
            List<PCMapSquareAsset> squares = MapRulesetSet.GetAssets().SelectMany(r => r.MapSquares).ToList();
            // An ID that matches no square gives a section with a null asset, and the controller
            // skips it; "a,,b" gives three sections with the middle one null, and an empty string
            // gives one null section.
            return data.Split(',').Select(id => new PCLevelGeneratorLoader.SectionData { MapSquareAsset = squares.Find(s => s.Data.ID == id) }).ToList();
        }
    }

    public class PCLevelGeneratorManagerState : VMSerializableScriptableObject
    {
    }
}
