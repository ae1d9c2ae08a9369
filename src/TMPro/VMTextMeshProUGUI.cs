/*
 * Changes TextMeshProUGUI so that marking the layout dirty skips the layout rebuild request when a
 * LayoutElement on the same object has ignoreLayout set.
 */
using UnityEngine.UI;
using UnityEngine;

namespace TMPro
{
    public class VMTextMeshProUGUI : TextMeshProUGUI
    {
        public override void SetLayoutDirty()
        {
            // Preferred sizes are flagged dirty before the early return, so this happens even on
            // an inactive or destroyed object.
            m_isPreferredWidthDirty = true;
            m_isPreferredHeightDirty = true;
            if (this == null || !IsActive())
                return;

            LayoutElement layoutElement = GetComponent<LayoutElement>();
            if (layoutElement == null || layoutElement.ignoreLayout == false)
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
            // The internal dirty flag and callback still run when the rebuild request is skipped.
            m_isLayoutDirty = true;
            if (m_OnDirtyLayoutCallback != null)
                m_OnDirtyLayoutCallback();

        }
    }
}
