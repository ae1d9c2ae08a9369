/*
 * Holds a trait's data row and icon, and turns the row's named values into text parameters for its
 * localized description. The set type gathers trait assets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using VM;

namespace PC.Traits
{
    [Serializable]
    public class PCDataTraitsTuple
    {
        public string ID;
        public bool Hidden;
        public string NameKey;
        public string MechDescKey;

        /// <summary>
        /// The values the mechanics description names as {[Name]}.
        /// </summary>
        public SerializableDictionary<string, float> Values = new SerializableDictionary<string, float>();
    }

    /// <summary>
    /// A trait of a tribe or a leader.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Traits/Trait", fileName = "PCTraitAsset")]
    public class PCTraitAsset : ScriptableObject
    {
        public PCDataTraitsTuple Data;
        [SerializeField] private Sprite Icon;

        public Sprite GetIcon => Icon;

        /// <summary>
        /// Each value is formatted with the invariant culture, so it always uses a dot, with at
        /// most two decimals and no trailing zeros: 1.5 gives "1.5", 2 gives "2" and 0.126 gives
        /// "0.13".
        /// </summary>
        public Dictionary<string, string> GetLocalizedParams() =>
            Data.Values.ToDictionary(value => value.Key, value => value.Value.ToString("0.##", CultureInfo.InvariantCulture));
    }

    public class PCTraitsAssetSet : PCAssetSet<PCTraitAsset>
    {
    }
}
