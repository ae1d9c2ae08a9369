using PC.Buildings;
using PC.Citizens;
using PC.GameEvents;
using PC.Positions;
using PC.WorldView;
using VM;
using Zenject;

namespace PC.Installers
{
    /// <summary>
    /// Before the main scene wakes: the runtime managers of the game, made anew where a disposed game
    /// destroyed them, bound in the project container and injected into the game manager.
    /// </summary>
    public class PCMainSceneInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            DiContainer project = ProjectContext.Instance.Container;
            var gameManager = project.Resolve<PCGameManager>();
            VMSerializableScriptableObject.VMGenericFactory factory = gameManager.GetGenericFactory();
            Recreate<PCViewManager>(project, factory);
            Recreate<PCCitizenScheduleManager>(project, factory);
            Recreate<PCCitizenTribeRelationManager>(project, factory);
            Recreate<PCCitizenInfluenceManager>(project, factory);
            Recreate<PCGameEventsFlagsController>(project, factory);
            Recreate<PCGameEventsLagsController>(project, factory);
            Recreate<PCExecutorsManager>(project, factory);
            Recreate<PCPositionChangeCommandManager>(project, factory);
            Recreate<PCUsageSlotsManager>(project, factory);
            Recreate<PCElectricityGridsManager>(project, factory);
            project.Inject(gameManager);
        }

        private static void Recreate<T>(DiContainer container, VMSerializableScriptableObject.VMGenericFactory factory) where T : VMSerializableScriptableObject
        {
            if (!(container.TryResolve(typeof(T)) as T))
            {
                factory.Rebind(factory.Create<T>());
            }
        }
    }
}
