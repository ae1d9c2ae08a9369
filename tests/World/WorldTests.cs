/*
 * Drives resources, influence, deposits, buildings and the radio's immigration module between
 * frames of a running game. The tests check clamping, depletion and replenishment, upgrades,
 * construction and a save and load. Tile positions refer to fixed content in the default or
 * generated map. Asset and M come from the shared kit, and the expected log lines are searched in
 * the captured output.
 */
using System.Linq;
using PC;
using PC.Buildings;
using UnityEngine;
using Xunit;
using static Tests.GameKit;

namespace Tests
{
    /// <summary>The world model, as the console's resource, supply and building commands drive it.</summary>
    public class WorldTests
    {
        private static PCResourceManager Resources => Asset<PCResourceManager>("Managers/PCResourceManager");
        private static PCResourceDepositManager Deposits => Asset<PCResourceDepositManager>("Managers/PCResourceDepositManager");
        private static PCBuildingManagerState Buildings => Asset<PCBuildingManager>("Managers/PCBuildingManager").GetState();
        /// <summary>
        /// This is the deposit on tile (60, 66) of the default map, which the tests treat as a
        /// water spring.
        /// </summary>
        private static PCResourceDepositInstance Spring => Tile(60, 66).Content.GetResource();
        private static int Value(string id) => Resources.GetResource(id).Value;
        /// <summary>
        /// Single fails if the deposit has no amount, or more than one, for this id.
        /// </summary>
        private static int Amount(PCResourceDepositInstance deposit, string id) => deposit.ResourceDepositsCollection.GetValueByResourceData().Single(a => a.Key.GetId() == id).Value;

        [Fact]
        public void ResourcesStopAtZeroAndInfluenceAtOneHundred()
        {
            Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                Resources.GetResource("ResearchPoints").ChangeResourceValue(-20);
                Assert.Equal(0, Value("ResearchPoints"));
                GameManager.InfluenceManager().AddInfluence(150);
                // Resources floor at zero and influence caps at 100.
                Assert.Equal(100, GameManager.InfluenceManager().Influence);
            }) }));
        }

        [Fact]
        public void SuppliesDepleteOnlyWhileDepletionIsOnReplenishOverTicksAndRefuseUnknownResources()
        {
            string output = Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                PCResourceAsset water = Spring.ResourceDeposit.Asset.Data.Resources[0].Resource;
                Deposits.ToggleSuppliesDepletion();
                Spring.ResourceDepositsCollection.AddResource(water, -30);
                // Depletion is toggled off, so the -30 change leaves the spring at 40.
                Assert.Equal(40, Spring.GetResourceAmount(water));
                Deposits.ToggleSuppliesDepletion();
                Spring.ResourceDepositsCollection.AddResource(water, -20);
                // Every rate's Item3 is set to one over the base tick frequency, rounded, and
                // replenishment then restarts with these rates.
                Spring.ResourceDeposit.Asset.Data.DepositReplenishRate.ForEach(rate => rate.Item3 = Mathf.RoundToInt(1f / Asset<PCDefaults>("PCDefaults").BaseTickFrequency));
                Spring.ReplenishController.RestartReplenishEvents(Spring.ResourceDeposit.Asset.Data.DepositReplenishRate, true);
                Tile(63, 67).Content.TileResource.ResourceDeposit.AddResource("Gold", 7);
            }), "wait 75", Act(() => Assert.Equal(25, Amount(Spring, "GoodWater"))) }));
            Assert.Contains("[Warning] There is no resource Gold", output);
        }

        [Fact]
        public void GeneratedMapBuildingsUpgradeBuildAndRunTheRadio()
        {
            string output = Game.Run(Loader, Lines(Generate, Play, new[] { Act(() =>
            {
                Assert.Equal("WaterSpring", Tile(12 + 32, 34).Content.GetResource().GetName());
                PCBuildingInstance encampment = Buildings.CreatedStructures.EncampmentInstance;
                Assert.Empty(Buildings.CreatedStructures.StorageBuildingInstances);
                for (int i = 0; i < 3; i++)
                {
                    // Three upgrades go Encampment, Warehouse, WarehouseLarge; the third finds no
                    // upgrade and only logs a warning.
                    encampment.UpgradeImmediate(encampment.GetUpgradeBuilding());
                }

                Assert.Equal("WarehouseLarge", Buildings.CreatedStructures.StorageBuildingInstances.Single().Building.GetAssetID());
                Assert.Null(Buildings.CreatedStructures.EncampmentInstance);
                // Exactly one building provides an immigration handler; Single fails otherwise.
                var radio = Buildings.CreatedStructures.BuildingInstances.Select(b => b.GetFunctionInstanceByType<IPCBuildingFunctionModuleImmigrationHandlerProvider>())
                    .Single(provider => provider != null).GetImmigrationHandlerModule();
                radio.CONSOLE_RequestDefinedWave(3);
                radio.CONSOLE_SkipSearchTime();
                radio.CONSOLE_SkipMarchTime();
                radio.CONSOLE_RequestAnyEntry();
                radio.CONSOLE_SkipSearchTime();
                // A construction command stands on (32, 29) before instant construction is
                // switched on; forty frames later the tile is empty.
                Assert.IsType<PCConstructionProductionCycleCommand>(Tile(32, 29).Content.GetStructure().GetStructureContent());
                Buildings.ToggleInstantConstruction();
            }), "wait 40", Act(() => Assert.Null(Tile(32, 29).Content.GetStructure().GetStructureContent())) }));
            string[] logs = { "Encampment upgraded to Warehouse", "Warehouse upgraded to WarehouseLarge", "[Warning] WarehouseLarge has no upgrade",
                "Wave 3 found by the radio march to the city", "Wave 3 arrived in the city", "Immigrants entered the city", "Shelter was built" };
            // Sorting by each line's first index in the output and comparing the result with the
            // list checks their order; a missing line's index of -1 would sort first and break the
            // match.
            Assert.Equal(logs.OrderBy(output.IndexOf), logs);
        }

        [Fact]
        public void WorldSurvivesSaveAndLoadAndTicksOn()
        {
            // This is the radio on tile (62, 64), read again after the load.
            PCBuildingFunctionModuleImmigrationHandler Radio() => Tile(62, 64).Content.GetStructure().BuildingInstance.ImmigrationHandler;
            ((int, int, bool, string, bool, bool) World, int Water, int March) saved = default, loaded = default;
            ((int, int, bool, string, bool, bool), int, int) Read() => ((Value("Wood"), GameManager.InfluenceManager().Influence, Deposits.AreSuppliesUnDepletable,
                Tile(64, 64).Content.GetStructure().BuildingInstance.Building.GetAssetID(), Buildings.InstantConstruction, Radio().BuildingInstance.ImmigrationHandler == Radio()
                && Buildings.Buildings.Contains(Tile(64, 64).Content.GetStructure().BuildingInstance.Building)),
                Amount(Spring, "GoodWater"), Radio().MarchTicksLeft);
            string data = Game.NewDataFolder();
            Game.RunIn(data, Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                Resources.SetResourceTo("Wood", 42);
                GameManager.InfluenceManager().AddInfluence(33);
                // The spring's 40 less 35 leaves the saved Water of 5.
                Spring.ResourceDeposit.AddResource("GoodWater", -35);
                // A single rate for the spring's first resource, with Item2 5 and Item3 4,
                // replaces the asset's rates.
                Spring.ReplenishController.RestartReplenishEvents(new() { new PCDepositReplenishRate { Item1 = Spring.ResourceDeposit.Asset.Data.Resources[0].Resource, Item2 = 5, Item3 = 4 } }, true);
                Deposits.ToggleSuppliesDepletion();
                Buildings.CreatedStructures.EncampmentInstance.UpgradeImmediate(Buildings.CreatedStructures.EncampmentInstance.GetUpgradeBuilding());
                Buildings.ToggleInstantConstruction();
                Radio().CONSOLE_SkipSearchTime();
                GameManager.EventAfterGameSaved += () => saved = Read();
            }), "key F5", "wait 10" }));
            Game.RunIn(data, Loader, "wait 5", "click LoadButton", "wait 250", Act(() => loaded = Read()), "key Return", "wait 40",
                Act(() => Assert.Null(Tile(64, 61).Content.GetStructure().GetStructureContent())));
            // Wood 42, influence 33, undepletable supplies, the upgraded Warehouse, instant
            // construction and a consistent radio are all saved, with Water at 5.
            Assert.Equal(((42, 33, true, "Warehouse", true, true), 5), (saved.World, saved.Water));
            Assert.Equal(saved.World, loaded.World);
            // After the load, Water has risen and the march ticks have fallen, so replenishment
            // and the march go on.
            Assert.True(loaded.Water > saved.Water && loaded.March < saved.March, $"{saved} then {loaded}");
        }
    }
}
