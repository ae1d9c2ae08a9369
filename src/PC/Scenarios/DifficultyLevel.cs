using System;
using System.Collections.Generic;
using UnityEngine;

namespace PC.Scenarios
{
    /// <summary>
    /// A level from 1 to 4 per category; a preset level sets each category to its own value.
    /// </summary>
    [Serializable]
    public class DifficultyLevel
    {
        public enum CategoryType
        {
            Resources,
            PopulationAndMood,
            Diseases,
            Consumption,
        }

        /// <summary>
        /// Per preset level from 1 up, the level of each category in CategoryType order.
        /// </summary>
        [SerializeField] private List<List<int>> Presets = new List<List<int>>();
        [SerializeField] private List<int> Levels = new List<int>(new int[4]);

        public void SetDifficultyLvl(int level) => Levels = new List<int>(Presets[level - 1]);

        public int DifficultyLevelForCategory(CategoryType category) => Levels[(int)category];

        public void SetDifficultyLevel(int level, CategoryType category) => Levels[(int)category] = level;
    }
}
