using CLI;
using PC;
using PC.Installers;
using PC.LevelGenerator;
using PC.TerrainGrid;
using PC.UI;
using PC.ViewModels;
using PC.WorldView;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using static Example.SceneKit;

namespace Example
{
    /// <summary>The game's scenes: main, world, UI, the terrains, the level generator and its map squares.</summary>
    internal static class GameScenes
    {
        public static void MainScene()
        {
            // The installer is handed to Context here, while every other scene calls Context with
            // no argument.
            Context(Add<PCMainSceneInstaller>("MainSceneInstaller"));
            Add<PCMainSceneInitializer>("MainSceneInitializer");
            Add<PCWindowTransitionEffect>("WindowTransitionEffect");
            Add<PCTerrainGridSelectionController>("TerrainGridSelection");
            var console = Make("Console");
            console.AddComponent<CLIManager>();
            // The console object starts inactive, so CLIManager is not live while the scene loads.
            console.SetActive(false);
            var commands = Add<PCConsoleCommands>("ConsoleCommands");
            // The event is created before a persistent listener is added to it.
            commands.OnGameReadyToPlayEvent = new UnityEvent();
            // When OnGameReadyToPlayEvent fires, this listener calls SetActive(true) on the
            // console.
            UnityEventTools.AddBoolPersistentListener(commands.OnGameReadyToPlayEvent, console.SetActive, true);
        }

        /// <summary>A debug layout: its controller writes its mode's list on ListText.</summary>
        public static void DebugList<T>() where T : MonoBehaviour
        {
            Context();
            var debug = Add<T>(typeof(T).Name);
            Set(debug, "ListText", Text("ListText", debug.transform, ""));
        }

        public static void World()
        {
            Context();
            Add<Camera>("MainCamera").gameObject.AddComponent<RTS_Camera>();
        }

        public static void UI()
        {
            Context();
            Add<EventSystem>("EventSystem");
            var pause = Add<PCUIPauseMenuView>("PauseMenu");
            pause.gameObject.AddComponent<PCUIBlockingOverlay>();
            Text("Title", pause.transform, "Paused");
            Button("MainMenuButton", pause.transform, "Main menu", pause.LoadMainMenu);
            Button("ExitButton", pause.transform, "Exit", pause.ExitGame);
            var ui = Add<PCUIController>("UIController");
            var hud = Make("Hud", ui.transform);
            var table = Add<PCDebugTribeDynamicTableView>("DebugTribeDynamicTableView", hud.transform);
            Set(table, "TableText", Text("TableText", table.transform, ""));
            Set(table, "RelationDetails", table.gameObject.AddComponent<PCTribeRelationsDetailsViewModel>());
            Set(ui, "Hud", hud);
            Set(ui, "DebugTribeDynamicTableView", table);
        }

        /// <summary>A terrain scene: the terrain of that width and its grid.</summary>
        public static void Terrain(int size)
        {
            Context();
            // The height is 0, so only width and length follow the argument. For example,
            // Terrain(512) gives a 512 by 512 terrain.
            Add<Terrain>("Terrain").terrainData = new TerrainData { size = new Vector3(size, 0, size) };
            Add<PCTerrainGridController>("TerrainGrid");
        }

        public static void ArchTest()
        {
            // ArchTest reuses the 256-wide terrain scene and adds its controller on top.
            Terrain(256);
            // "PCArchTest" is the name this builder is registered under in Scenes.
            Add<PCArchTestController>("ArchTest").SceneNames.Add("PCArchTest");
        }

        public static void LevelGenerator()
        {
            Context();
            Add<PCLevelGeneratorController>("LevelGenerator");
            Add<PCTerrainGridController>("TerrainGrid");
        }

        public static void MapSquare(string name)
        {
            Context();
            // Ground is a child of the square, whose name carries the kind. For example, "Forest"
            // gives MapSquare_Forest.
            Make("Ground", Add<PCMapSquareController>("MapSquare_" + name).transform);
        }
    }
}
