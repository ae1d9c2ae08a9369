/*
 * A notification manager and its state type, both without members; the attribute makes the manager
 * creatable as an asset.
 */
using UnityEngine;
using VM;

namespace PC.Notifications
{
    [CreateAssetMenu(menuName = "PC/PCNotificationManager", fileName = "PCNotificationManager")]
    public class PCNotificationManager : PCManagerWithState<PCNotificationManagerState>
    {
    }

    public class PCNotificationManagerState : VMSerializableScriptableObject
    {
    }
}
