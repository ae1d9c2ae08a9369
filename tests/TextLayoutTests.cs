/*
 * Opens the level generator's loading screen and sets the same text on two labels. The plain
 * TextMeshProUGUI label is queued for a layout rebuild; the VMTextMeshProUGUI phase label is not
 * queued but is still flagged layout-dirty.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.GameKit;

namespace Tests
{
    public class TextLayoutTests
    {
        [Fact]
        public void PhaseLabelIgnoringLayoutIsMarkedDirtyButNotQueuedForRebuild()
        {
            Game.Run(Loader, "wait 5", "click LevelGeneratorButton", "click StartLevelGeneratorButton", "wait 60", (Action)(() =>
            {
                var phase = GameObject.Find("LoadingPhaseLabel").GetComponent<VMTextMeshProUGUI>();
                var label = GameObject.Find("LoadingLabel").GetComponent<TextMeshProUGUI>();
                (phase.text, label.text) = ("Day 1", "Day 1");
                Assert.Contains(label.rectTransform, LayoutRebuilder.Pending);
                Assert.DoesNotContain(phase.rectTransform, LayoutRebuilder.Pending);
                // The flag is private, so it is read by reflection on TMP_Text.
                FieldInfo layoutDirty = typeof(TMP_Text).GetField("m_isLayoutDirty", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.True((bool)layoutDirty.GetValue(phase));
            }));
        }
    }
}
