/*
 * Defines ideology assets, each an ID with an icon, and their asset set, and builds translation
 * keys for combinations of ideologies. A key is made from the combination's enum name. For a value
 * named X, the name key is IDEOLOGIES_X_Name, or IDEOLOGIES_X_Radical_Name when radical, and the
 * description key is IDEOLOGIES_X_Description.
 */
using System;
using UnityEngine;

namespace PC.Citizens
{
    [Serializable]
    public class PCDataCitizenIdeologiesTuple
    {
        public string ID;
    }

    /// <summary>
    /// One ideology: NewWorld or OldWorld on the main axis, Autocracy or Liberty on the secondary.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Citizens/CitizenIdeology", fileName = "PCCitizenIdeologyAsset")]
    public class PCCitizenIdeologyAsset : ScriptableObject
    {
        public PCDataCitizenIdeologiesTuple Data;
        [SerializeField] private Sprite Icon;

        public Sprite GetIcon => Icon;
    }

    public class PCCitizenIdeologyAssetSet : PCAssetSet<PCCitizenIdeologyAsset>
    {
    }

    public static class PCIdeologyCombinationExtensions
    {
        public static string GetIdeologiesCombinedNameKey(this EIdeologyCombinationType combination, bool isRadical) =>
            "IDEOLOGIES_" + combination + (isRadical ? "_Radical" : "") + "_Name";

        public static string GetIdeologiesCombinedDescriptionKey(this EIdeologyCombinationType combination) =>
            "IDEOLOGIES_" + combination + "_Description";
    }
}
