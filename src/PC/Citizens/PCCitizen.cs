using System;

namespace PC.Citizens
{
    /// <summary>
    /// A citizen of a tribe, living in a cluster unless ClusterId is null.
    /// </summary>
    [Serializable]
    public class PCCitizen
    {
        public string ClusterId;
        public PCCitizenDiseaseManager CitizenDiseaseManager = new PCCitizenDiseaseManager();
    }

    /// <summary>
    /// A disease grows each day and kills at 100; an immune citizen can't fall sick.
    /// </summary>
    [Serializable]
    public class PCCitizenDiseaseManager
    {
        public int DiseaseStatus;
        public bool Immune;

        public bool IsSick() => DiseaseStatus > 0;

        public void Cure(bool makeImmune) => (DiseaseStatus, Immune) = (0, makeImmune);
    }
}
