using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VM;

namespace PC.Citizens
{
    /// <summary>
    /// A relation from each tribe of the game to each other one.
    /// </summary>
    public class PCCitizenTribeRelationManager : VMSerializableScriptableObject
    {
        public List<PCCitizenTribeRelation> Relations = new List<PCCitizenTribeRelation>();

        public PCCitizenTribeRelation GetRelation(PCCitizenTribe from, PCCitizenTribe to) => Relations.Find(r => r.Tribe1 == from && r.Tribe2 == to);

        public void AddTribe(PCCitizenTribe tribe, IEnumerable<PCCitizenTribe> others)
        {
            foreach (var (from, to) in others.SelectMany(other => new[] { (tribe, other), (other, tribe) }))
            {
                Relations.Add(GenericFactory.Create<PCCitizenTribeRelation>(this));
                (Relations.Last().Tribe1, Relations.Last().Tribe2) = (from, to);
                Relations.Last().UpdateChange();
            }
        }

        public void DEBUG_UpdateAllChanges() => Relations.ForEach(relation => relation.UpdateChange());

        public void OnDayPassed()
        {
            Relations.ForEach(relation => relation.DEBUG_ChangeRelationValue(relation.Value + relation.Change));
            DEBUG_UpdateAllChanges();
        }
    }

    /// <summary>
    /// From -100 to 100, moving each day by its predicted change, at most 5, toward its destination.
    /// </summary>
    public class PCCitizenTribeRelation : VMSerializableScriptableObject
    {
        public PCCitizenTribe Tribe1;
        public PCCitizenTribe Tribe2;
        public float Value;
        public float Change;
        public float Destination;

        public void DEBUG_ChangeRelationValue(float value) => Value = Mathf.Clamp(value, -100, 100);

        /// <summary>
        /// The destination is -40, raised by 40 for each shared ideology and lowered by the tribes' unrest.
        /// </summary>
        public void UpdateChange()
        {
            int shared = Tribe1.Asset.Data.Ideologies.Count(ideology => Tribe2.Asset.Data.Ideologies.Any(other => other.Item1 == ideology.Item1));
            Destination = Mathf.Clamp(40 * shared - 40 - (Tribe1.Unrest + Tribe2.Unrest) / 4f, -100, 100);
            Change = Mathf.Clamp(Destination - Value, -5, 5);
        }

        public static string GetBracket(float value) => value <= -50 ? "Hostile" : value < -10 ? "Cold" : value <= 10 ? "Neutral" : value < 50 ? "Warm" : "Friendly";
    }
}
