using UnityEngine.StandIn;

namespace Example
{
    /// <summary>The one place where scene builders are registered; the order is the build index.</summary>
    internal static class Scenes
    {
        public static void Register()
        {
            // This is index 0, and it is also the default first scene in Start.Run.
            Engine.RegisterScene("PCMainMenu_New", MenuScenes.MainMenu);
            Engine.RegisterScene("PCScenarioLoader", StartScenes.ScenarioLoader);
            Engine.RegisterScene("PCLoadingScreen", StartScenes.LoadingScreen);
            Engine.RegisterScene("PCGame", GameScenes.MainScene);
            Engine.RegisterScene("PCWorld", GameScenes.World);
            Engine.RegisterScene("PCUI", GameScenes.UI);
            // These three scenes share one builder and differ only in terrain width: 512, 384 and
            // 256.
            Engine.RegisterScene("PCTerrain_Default", () => GameScenes.Terrain(512));
            Engine.RegisterScene("PCPrologue", () => GameScenes.Terrain(384));
            Engine.RegisterScene("PCArtGym", () => GameScenes.Terrain(256));
            // ArchTest adds this same name to its SceneNames.
            Engine.RegisterScene("PCArchTest", GameScenes.ArchTest);
            Engine.RegisterScene("PCLevelGenerator", GameScenes.LevelGenerator);
            foreach (string square in new[] { "Forest", "Hills", "Lake", "Dunes", "Canyon" })
            {
                // Each lambda captures its own square, giving PCMapSquare_Forest through
                // PCMapSquare_Canyon.
                Engine.RegisterScene("PCMapSquare_" + square, () => GameScenes.MapSquare(square));
            }

            Engine.RegisterScene("PCGraphicSettings", () => SceneKit.Text("Title", null, "Graphic settings"));
            Engine.RegisterScene("PCTestEventsDebugUI", GameScenes.DebugList<PC.GameEvents.PCGameDebugEventsController>);
            Engine.RegisterScene("PCDebugLogisticRequestsUI", GameScenes.DebugList<PC.Logistics.PCGameDebugLogisticRequestsController>);
            Engine.RegisterScene("PCTestUIIcons", () => SceneKit.Text("Title", null, "UI icons"));
        }
    }
}
