using UnityEngine.UI;

namespace VM.UI
{
    /// <summary>
    /// A toggle whose state is shown by several graphics.
    /// </summary>
    public class VMMultiGraphicToggle : Toggle
    {
    }
}
