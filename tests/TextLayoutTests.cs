using System.Reflection;
using Example;
using TMPro;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TextLayoutTests
    {
        [Fact]
        public void TextIgnoringLayoutIsMarkedDirtyButNotQueuedForRebuild()
        {
            Game.Reset();
            VMTextMeshProUGUI laidOut = null, ignoring = null;
            Engine.RegisterScene("Texts", () =>
            {
                laidOut = SceneKit.Add<VMTextMeshProUGUI>("LaidOut");
                ignoring = SceneKit.Add<VMTextMeshProUGUI>("Ignoring");
                ignoring.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            });
            Engine.Start("Texts");

            laidOut.text = "Day 1";
            ignoring.text = "Day 1";

            Assert.Contains(laidOut.rectTransform, LayoutRebuilder.Pending);
            Assert.DoesNotContain(ignoring.rectTransform, LayoutRebuilder.Pending);
            FieldInfo layoutDirty = typeof(TMP_Text).GetField("m_isLayoutDirty", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True((bool)layoutDirty.GetValue(ignoring));
        }
    }
}
