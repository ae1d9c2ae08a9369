/*
 * Binds the game manager asset to its own type and to the three interfaces, so resolving any of
 * them gives the same object. It then reflects over the fields declared on PCGameManager, merges
 * every ScriptableObject found there with the serialized Assets list, and binds each distinct
 * asset under its runtime type. Finally it creates the serialization manager and a "Services"
 * object that survives scene loads, and adds and binds the runtime service components on it.
 */
using System.Collections.Generic;
using System.Reflection;
using PC.Achievements;
using PC.Audio;
using PC.PCInput;
using Plugins.UnityHeatmap.Scripts.Classes;
using Telemetry;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Installers
{
    /// <summary>
    /// The project's bindings: the game manager, every asset it references and the other listed
    /// assets under their own types, and the services living on one persistent "Services" object.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Installers/ProjectContextInstaller", fileName = "ProjectContext")]
    public class PCProjectContextInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private PCGameManager GameManager;
        [SerializeField] private List<ScriptableObject> Assets = new List<ScriptableObject>();
        [SerializeField] private bool LaunchTelemetry = true;

        public override void InstallBindings()
        {
            Container.Bind(typeof(PCGameManager), typeof(IGameManager), typeof(ISerializableRootsProvider), typeof(ISceneInitializator)).FromInstance(GameManager);
            // The set keeps an asset that is both listed and referenced by a game manager field
            // from being bound twice under the same type.
            var assets = new HashSet<ScriptableObject>(Assets);
            // DeclaredOnly skips fields inherited from base classes, and NonPublic brings in the
            // private serialized fields.
            foreach (FieldInfo field in typeof(PCGameManager).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // The extra "&& asset" uses Unity's object truth test, so unassigned and destroyed
                // references are skipped; fields of any other type fail the pattern.
                if (field.GetValue(GameManager) is ScriptableObject asset && asset)
                {
                    assets.Add(asset);
                }
            }

            foreach (ScriptableObject asset in assets)
            {
                // The binding uses the asset's runtime type, not the field's declared type, so a
                // subclass asset resolves only by its subclass.
                Container.Bind(asset.GetType()).FromInstance(asset);
            }

            // A new instance is created each time the installer runs, rather than taken from the
            // asset list.
            Container.BindInstance(ScriptableObject.CreateInstance<VMSerializationManager>());

            var services = new GameObject("Services");
            // Every component below is added to this one object, so they all survive scene loads
            // with it.
            DontDestroyOnLoad(services);
            Container.BindInstance(services.AddComponent<VMSerializationController>());
            Container.BindInstance(services.AddComponent<PCCoroutineManager>());
            Container.Bind(typeof(PCInputManager), typeof(IInputManager)).FromInstance(services.AddComponent<PCInputManager>());
            var telemetry = services.AddComponent<PCTelemetryManager>();
            // The host is configured before the manager is bound, and BuildData must be set on the
            // game manager or this line throws.
            telemetry.TelemetryHost = services.AddComponent<TelemetryHost>();
            telemetry.TelemetryHost.LaunchTelemetry = LaunchTelemetry;
            telemetry.TelemetryHost.BuildId = GameManager.BuildData.RevisionNumber;
            Container.BindInstance(telemetry);
            Container.BindInstance(services.AddComponent<PCAchievementsManager>());
            Container.BindInstance(services.AddComponent<PCAudioManager>());
            // This component is added without a binding, so it can't be resolved from the
            // container.
            services.AddComponent<FPSCounter>();
            Container.BindInstance(services.AddComponent<PCFPSCounterManager>());
            var screenshots = services.AddComponent<PCScreenshotManager>();
            // The camera is parented under Services so it survives scene loads as well, and it is
            // disabled so Unity does not render it every frame on its own.
            screenshots.MapCamera = new GameObject("MapCamera").AddComponent<Camera>();
            screenshots.MapCamera.transform.SetParent(services.transform, false);
            screenshots.MapCamera.enabled = false;
            Container.BindInstance(screenshots);
        }
    }
}
