using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	/// <summary>
	/// The game's formulas by id, as CalcEngine expressions over the city's resources.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/PCFormulaManager", fileName = "PCFormulaManager")]
	public class PCFormulaManager : PCManagerWithState<PCFormulaManagerState>
	{
		[Inject] private PCResourceManager ResourceManager;

		[SerializeField] private SerializableDictionary<string, string> Formulas = new SerializableDictionary<string, string>();

		public override void Initialize() => State.Formulas = new Dictionary<string, string>(Formulas);

		/// <summary>
		/// The formula with each {ResourceId} replaced by the stock of that resource; null for an
		/// unknown id.
		/// </summary>
		public string TryGetFormula(string formulaId)
		{
			if (!State.Formulas.TryGetValue(formulaId, out string formula))
			{
				Debug.LogWarning("There is no formula " + formulaId);
				return null;
			}

			return Regex.Replace(formula, @"\{(\w+)\}", m => ResourceManager.GetResource(m.Groups[1].Value)?.Value.ToString() ?? m.Value);
		}
	}

	public class PCFormulaManagerState : VMSerializableScriptableObject
	{
		public Dictionary<string, string> Formulas = new Dictionary<string, string>();
	}
}
