using PC.Mods;
using UnityEngine;
using VM;

namespace PC.StoryChapters
{
    [CreateAssetMenu(menuName = "PC/PCStoryChaptersManager", fileName = "PCStoryChaptersManager")]
    public class PCStoryChaptersManager : PCManagerWithState<PCStoryChaptersManagerState>, IModableManager
    {
    }

    public class PCStoryChaptersManagerState : VMSerializableScriptableObject
    {
    }
}
