using PC.Citizens;
using VM.MVVM;

namespace PC.ViewModels
{
    /// <summary>
    /// A relation's details: its bracket, with its raw value and daily change while debug values are shown.
    /// </summary>
    public class PCTribeRelationsDetailsViewModel : MVVMGenericDefaultViewModel<PCCitizenTribeRelation>
    {
        public static bool DisplayDebugValues;

        [MVVMBiding]
        public string RelationValue => PCCitizenTribeRelation.GetBracket(Model.Value) + (DisplayDebugValues ? $" {Model.Value:0.#} ({Model.Change:+0.#;-0.#;0} a day)" : "");
    }
}
