using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Onboarding
{
    /// <summary>
    /// The onboarding sequences; the events tell when one starts and ends.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Onboarding/OnboardingSequenceManager", fileName = "PCOnboardingSequenceManager")]
    public class PCOnboardingSequenceManager : PCManagerWithState<PCOnboardingSequenceManagerState>, IModableManager
    {
        public VMEventOneParameter<PCOnboardingSequenceInstance> EventOnboardingSequenceTriggered;
        public VMEventOneParameter<PCOnboardingSequenceInstance> EventOnboardingSequenceFinished;
    }

    public class PCOnboardingSequenceManagerState : VMSerializableScriptableObject
    {
    }

    /// <summary>
    /// A running onboarding sequence.
    /// </summary>
    public class PCOnboardingSequenceInstance
    {
    }
}
