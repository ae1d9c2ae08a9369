/*
 * Fills a TextMeshPro dropdown with the IDs of scenario assets that match the prologue flag, and
 * maps the selected entry back to its asset. Changing IsPrologueOn rebuilds the option list at
 * once.
 */
using PC.Scenarios;
using TMPro;
using VM.MVVM;
using UnityEngine;
using System.Collections.Generic;
using VM.UI;

public class PCScenarioDropdownViewModel : MVVMViewModel
{
    [SerializeField]
    TMP_Dropdown LevelGeneratorDropdown;

    [SerializeField]
    bool _IsPrologueOn;
    public bool IsPrologueOn 
    { 
        get { return _IsPrologueOn;}
        set
        {
            // Rebuilding only on an actual change avoids replacing the options when the same value
            // is assigned again.
            if (_IsPrologueOn != value)
            {
                _IsPrologueOn = value;
                RefreshOptions();
            }
        }
    }

    [SerializeField]
    PCScenarioAssetSet ScenarioAssetSet;

    protected override bool IsModelNotNull()
    {
        return true;
    }

    void Awake()
    {
      
    }

    public void RefreshOptions()
    {
        var optionsData = new List<TMP_Dropdown.OptionData>();
        foreach (PCScenarioAsset scenario in ScenarioAssetSet.GetAssets())
        {
            // A scenario is listed when its AvailableForShowProgression equals the prologue flag,
            // so the two flag values list separate sets of scenarios.
            if (scenario.Data.AvailableForShowProgression == IsPrologueOn)
            {
                var optiondata = new TMP_Dropdown.OptionData();
                optiondata.text = scenario.Data.ID;

                optionsData.Add(optiondata); 
            }
           
        }
        // Replaces all options; the selected index is clamped to the new list.
        LevelGeneratorDropdown.options = optionsData;
        // Example: with value 2 selected and a rebuilt list of two options, the selection moves to
        // index 1.
        LevelGeneratorDropdown.value = Mathf.Clamp(LevelGeneratorDropdown.value, 0, optionsData.Count - 1);
    }

    public PCScenarioAsset GetCurrentScenario()
    {
        // The lookup goes by the visible text, returning the first asset whose ID equals it; empty
        // text gives null.
        var assetID = LevelGeneratorDropdown.options[LevelGeneratorDropdown.value].text;
        if (!assetID.IsNullOrEmpty())
        {
            return ScenarioAssetSet.GetAssets().Find(r => r.Data.ID.Equals(assetID));
        }
        return null;
    }
}
