using System.Collections.Generic;
using UnityEngine;

namespace PC.WorldView
{
    /// <summary>
    /// The view of a game object in the world; the enabled ones are registered.
    /// </summary>
    public class PCWorldObject : MonoBehaviour
    {
        public static readonly HashSet<PCWorldObject> Instances = new HashSet<PCWorldObject>();

        protected virtual void OnEnable() => Instances.Add(this);

        protected virtual void OnDisable() => Instances.Remove(this);

        public static void ClearStatics() => Instances.Clear();
    }

    public class PCWorldViewStructure : PCWorldObject
    {
        /// <summary>
        /// Structures whose prefab modificators are updated on the next refresh.
        /// </summary>
        public static readonly HashSet<PCWorldViewStructure> StructuresMarkedToUpdatePrefabModificators = new HashSet<PCWorldViewStructure>();

        public static void ClearStructuresMarkedToUpdatePrefabModificators() => StructuresMarkedToUpdatePrefabModificators.Clear();
    }

    public static class LODGroupRuntimeController
    {
        /// <summary>
        /// Fits the LOD groups of the loaded scenes to what they hold now.
        /// </summary>
        public static void FixAllLODGroupsInGame()
        {
            foreach (LODGroup lodGroup in Object.FindObjectsOfType<LODGroup>())
            {
                lodGroup.RecalculateBounds();
            }
        }
    }

    /// <summary>
    /// The main camera's controller; it doesn't run while any object holds a lock on it.
    /// </summary>
    public class RTS_Camera : MonoBehaviour
    {
        private static readonly HashSet<GameObject> Lockers = new HashSet<GameObject>();

        public static RTS_Camera Instance { get; private set; }

        /// <summary>
        /// The zoom floor and the movement speeds at the lowest zoom.
        /// </summary>
        public float minCameraHeight = 10f;
        public float defaultMinCameraHeight = 10f;
        public float minZoom = 20f;
        public float defaultMinZoom = 20f;
        public float _minZoomkeyboardMovementSpeed = 20f;
        public float _MinZoomGamepadMovementSpeed = 20f;
        public float minZoomPanningSpeed = 10f;
        public float minScreenEdgeMovementSpeed = 10f;

        private void Awake() => Instance = this;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticFieldsOnGameStart() => Lockers.Clear();

        public static void LockMainCameraActivityByObject(GameObject locker)
        {
            Lockers.Add(locker);
            Refresh();
        }

        public static void UnlockMainCameraActivityByObject(GameObject locker)
        {
            Lockers.Remove(locker);
            Refresh();
        }

        private static void Refresh()
        {
            foreach (RTS_Camera camera in FindObjectsOfType<RTS_Camera>(true))
            {
                camera.enabled = Lockers.Count == 0;
            }
        }
    }
}
