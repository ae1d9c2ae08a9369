/*
 * Shows a difficulty table of four categories, each a section of toggle objects tagged by level.
 * Awake gathers each section's tagged children into a per-category list ordered by level, so index
 * i stands for level i + 1. It then applies level 2 and notifies the view.
 * SetDifficultyLevelToggles pushes a level into the scenario manager and turns on, in each
 * category, the toggle for the level the manager reports for that category.
 * SaveCurrentDifficultyLevelTo reads the toggles back into a DifficultyLevel. The header
 * properties are bound labels that are translated on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PC.Extensions;
using PC.Scenarios;
using UnityEngine;
using Zenject;
using VM;
using VM.UI;

namespace PC.ViewModels
{
    public class PCDifficultyLevelTableViewModel : VM.MVVM.MVVMViewModel
    {
        [Inject]
        private PCScenarioManager ScenarioManager;
        
        /// <summary>
        /// Limits the tags scanned to DifficultyLvl1 through DifficultyLvl4.
        /// </summary>
        public const int MaxDifficultyLvl = 4;
        public const string DifficultyLvlTag = "DifficultyLvl";

        [SerializeField] private GameObject AmountOfResourcesSection;
        [SerializeField] private GameObject SocialMoodsSection;
        [SerializeField] private GameObject DiseasesIntensitySection;
        [SerializeField] private GameObject GoodsConsumptionSection;
        
        /// <summary>
        /// List index equals level minus one, as long as each section has exactly one child per
        /// level tag.
        /// </summary>
        private Dictionary<DifficultyLevel.CategoryType, List<GameObject>> ToggleListByCategory = new Dictionary<DifficultyLevel.CategoryType, List<GameObject>>();

        [VM.MVVM.MVVMBiding]
        public string AmountOfResourcesHeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevelCategory_Resources.GetTranslationFromId();
        
        [VM.MVVM.MVVMBiding]
        public string SocialMoodsHeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevelCategory_PopulationMood.GetTranslationFromId();
        
        [VM.MVVM.MVVMBiding]
        public string DiseasesIntensityHeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevelCategory_Diseases.GetTranslationFromId();
        
        [VM.MVVM.MVVMBiding]
        public string GoodsConsumptionHeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevelCategory_Consumption.GetTranslationFromId();
        
        [VM.MVVM.MVVMBiding]
        public string Lvl1HeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevel_lvl1.GetTranslationFromId();
        
        [VM.MVVM.MVVMBiding]
        public string Lvl2HeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevel_lvl2.GetTranslationFromId();
        
        [VM.MVVM.MVVMBiding]
        public string Lvl3HeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevel_lvl3.GetTranslationFromId();
        
        [VM.MVVM.MVVMBiding]
        public string Lvl4HeaderName => LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevel_lvl4.GetTranslationFromId();
        
        
        private void Awake()
        {
          ToggleListByCategory[DifficultyLevel.CategoryType.Resources]= GameObjectsListSortByLvlTag(AmountOfResourcesSection);
          ToggleListByCategory[DifficultyLevel.CategoryType.PopulationAndMood]= GameObjectsListSortByLvlTag(SocialMoodsSection);
          ToggleListByCategory[DifficultyLevel.CategoryType.Diseases]= GameObjectsListSortByLvlTag(DiseasesIntensitySection);
          ToggleListByCategory[DifficultyLevel.CategoryType.Consumption]= GameObjectsListSortByLvlTag(GoodsConsumptionSection);

          // Must come after the lists are filled, because the toggles are switched through them.
          SetDifficultyLevelToggles(2);
          InvokeEventModelViewChanged();
        }

        /// <summary>
        /// Levels form the outer loop, so the result follows tag order, not sibling order. For
        /// example, children tagged Lvl3, Lvl1, Lvl4, Lvl2 yield [Lvl1, Lvl2, Lvl3, Lvl4]. Untagged
        /// children are ignored, and two children with the same tag are both added, which shifts
        /// later indices.
        /// </summary>
        List<GameObject> GameObjectsListSortByLvlTag(GameObject section)
        {
          var gameObjectsList = new List<GameObject>();

          for (int i = 1; i <= MaxDifficultyLvl; i++)
          {
            foreach (Transform child in section.transform)
            {
              if (child.CompareTag(DifficultyLvlTag + i.ToString()))
              {
                gameObjectsList.Add(child.gameObject);
              }
            }
          }

          return gameObjectsList;
        }
        
        public void SetDifficultyLevelToggles(int difficultyLevelValue)
        {
          ScenarioManager.SetDifficultyLevel.SetDifficultyLvl(difficultyLevelValue);
          
          // Toggles follow the manager's per-category level after the call above, not the argument
          // directly.
          foreach (var category in ToggleListByCategory.Keys)
          {
            for (int i = 0; i < ToggleListByCategory[category].Count(); i++)
            {
              // Turns on exactly one toggle per category when the reported level lies between 1
              // and the list count, and none when it lies outside that range.
              ToggleListByCategory[category][i].GetComponent<VMMultiGraphicToggle>().isOn = (i + 1) == ScenarioManager.SetDifficultyLevel.DifficultyLevelForCategory(category);
            }
          }
        }

        /// <summary>
        /// Writes i + 1 once for each toggle that is on, in ascending level order. A category with
        /// no toggle on is not written.
        /// </summary>
        public void SaveCurrentDifficultyLevelTo(DifficultyLevel difficultyLevel)
        {
          foreach (var category in ToggleListByCategory.Keys)
          {
            for (int i = 0; i < ToggleListByCategory[category].Count(); i++)
            {
              if (ToggleListByCategory[category][i].GetComponent<VMMultiGraphicToggle>().isOn)
              {
                difficultyLevel.SetDifficultyLevel(i + 1, category);        
              } 
            }
          }
        }
        
        /// <summary>
        /// Reports a model as present unconditionally, since this view model works from the
        /// injected scenario manager and serialized sections rather than a set model.
        /// </summary>
        protected override bool IsModelNotNull()
        {
            return true;
        }
    }
}
