using System.Collections.Generic;
using UnityEngine;

namespace PC.UI
{
    /// <summary>
    /// A label shown over a world object; the enabled ones are registered.
    /// </summary>
    public class PCBillboardLabel : MonoBehaviour
    {
        public static readonly HashSet<PCBillboardLabel> Instances = new HashSet<PCBillboardLabel>();

        private void OnEnable() => Instances.Add(this);

        private void OnDisable() => Instances.Remove(this);

        public static void ClearStatics() => Instances.Clear();
    }
}
