using PC.Extensions;
using VM.MVVM;

namespace PC.WorldView.ViewModels
{
    /// <summary>
    /// Shows a tip given by its localization key.
    /// </summary>
    public class PCTipsAndTricksViewModel : MVVMGenericDefaultViewModel<string>
    {
        [MVVMBiding] public string TipText => Model.GetTranslationFromId();
    }
}
