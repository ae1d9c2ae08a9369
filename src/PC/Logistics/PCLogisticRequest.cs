using System;

namespace PC.Logistics
{
    /// <summary>
    /// A transport request.
    /// </summary>
    public class PCLogisticRequest
    {
        /// <summary>
        /// Raised for every request that changes, whichever game it belongs to.
        /// </summary>
        public static event Action<PCLogisticRequest> EventRequestChanged;

        public static void ClearStaticEvent() => EventRequestChanged = null;
    }
}
