using System.Collections.Generic;
using System.Linq;

namespace PC.Statistics
{
    /// <summary>
    /// Values sampled during the game, by kind.
    /// </summary>
    public class PCStatisticsManager : PCManager
    {
        public enum StatusticValueType
        {
            Health,
        }

        public Dictionary<StatusticValueType, List<float>> Values = new Dictionary<StatusticValueType, List<float>>();

        public void AddValue(StatusticValueType type, float value)
        {
            if (!Values.TryGetValue(type, out List<float> samples))
            {
                Values[type] = samples = new List<float>();
            }

            samples.Add(value);
        }

        /// <summary>
        /// The mean of the samples, 0 without any.
        /// </summary>
        public float GetAvarageValue(StatusticValueType type) => Values.TryGetValue(type, out List<float> samples) && samples.Count > 0 ? samples.Average() : 0f;
    }
}
