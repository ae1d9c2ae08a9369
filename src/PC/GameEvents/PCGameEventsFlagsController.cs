using System.Collections.Generic;
using UnityEngine;

namespace PC.GameEvents
{
    /// <summary>
    /// The city flags that the story sets and event and quest conditions read.
    /// </summary>
    public class PCGameEventsFlagsController : PCManager
    {
        public List<string> CityFlags = new List<string>();

        public bool HasCityFlag(string flag) => CityFlags.Contains(flag);

        public void AddCityFlag(string flag)
        {
            if (!HasCityFlag(flag))
            {
                CityFlags.Add(flag);
                Debug.Log("City flag added: " + flag);
            }
        }

        public void RemoveCityFlag(string flag)
        {
            if (CityFlags.Remove(flag))
            {
                Debug.Log("City flag removed: " + flag);
            }
        }
    }
}
