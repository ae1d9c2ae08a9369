namespace Example
{
    /// <summary>The one place where scene builders are registered; the order is the build index.</summary>
    internal static class Scenes
    {
        public static void Register()
        {
            // Builders are added per scene by the issues that bring each scene:
            // Engine.RegisterScene("SceneName", BuildSceneName);
        }
    }
}
