/*
 * Finds the first level from 1 to MaxDifficultyLvl whose tag (DifficultyLvlTag plus the number)
 * matches this object's tag and applies it to the table's toggles; if no tag matches, nothing
 * happens.
 */
using UnityEngine;

namespace PC.ViewModels
{
    public class PCSetDifficultyLevelComponent : MonoBehaviour
    {
        [SerializeField]
        private PCDifficultyLevelTableViewModel table;

        public void SetDifficultyLevel()
        {
            for (int i = 1; i <= PCDifficultyLevelTableViewModel.MaxDifficultyLvl; i++)
            {
                if (CompareTag(PCDifficultyLevelTableViewModel.DifficultyLvlTag + i))
                {
                    table.SetDifficultyLevelToggles(i);
                    return;
                }
            }
        }
    }
}
