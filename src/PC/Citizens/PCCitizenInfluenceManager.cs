/*
 * Influence changes only through AddInfluence, and the sum is clamped, so 95 plus 10 gives 100 and
 * 5 minus 10 gives 0.
 */
using UnityEngine;
using VM;

namespace PC.Citizens
{
    /// <summary>
    /// The community's influence, from 0 to 100.
    /// </summary>
    public class PCCitizenInfluenceManager : VMSerializableScriptableObject
    {
        [field: SerializeField] public int Influence { get; private set; }

        public void AddInfluence(int delta) => Influence = Mathf.Clamp(Influence + delta, 0, 100);
    }
}
