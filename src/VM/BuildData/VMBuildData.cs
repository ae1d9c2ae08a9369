using System.Globalization;
using UnityEngine;

namespace VM.BuildData
{
    /// <summary>
    /// The build's revision, written into saves.
    /// </summary>
    [CreateAssetMenu(menuName = "VM/BuildData", fileName = "VMBuildData")]
    public class VMBuildData : ScriptableObject
    {
        [SerializeField] private int Revision = 1;

        /// <summary>
        /// The revision as decimal text.
        /// </summary>
        public string RevisionNumber => Revision.ToString(CultureInfo.InvariantCulture);

        public int RevisionNumberInteger => Revision;
    }
}
