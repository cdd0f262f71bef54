/*
 * Checks that BoneScaleController applies a named preset to bone groups, with each child bone
 * undoing its root's scale, and that scaling can be switched off and restored. Build links hips,
 * spine and chest only through ScaleElement entries, without Transform parenting.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BoneScaleTests : SceneTest
    {
        private static BoneScaleController.ScaleElement Element(Transform root, Transform child) =>
            new BoneScaleController.ScaleElement { Roots = new[] { root }, Childs = new[] { child } };

        private BoneScaleController Build(out Transform hips, out Transform spine, out Transform spineChild)
        {
            var go = new GameObject("Body");
            // Kept inactive while fields are set, because Unity delays the added controller's
            // Awake and OnEnable until activation, so they see the finished setup.
            go.SetActive(false);
            var c = go.AddComponent<BoneScaleController>();
            hips = new GameObject("Hips").transform;
            spine = new GameObject("Spine").transform;
            spineChild = new GameObject("Chest").transform;
            var none = new Transform[0];
            BoneScaleController.ScaleElement Empty() => new BoneScaleController.ScaleElement { Roots = none, Childs = none };
            c.Root = Empty(); c.Hips = Element(hips, spine); c.Spine = Element(spine, spineChild); c.Chest = Empty(); c.Neck = Empty();
            c.Head = Empty(); c.Shoulders = Empty(); c.Hands = Empty(); c.LowerHands = Empty(); c.UpperLegs = Empty(); c.LowerLegs = Empty();
            c.Presets = new[]
            {
                new BoneScaleController.ScalePreset { Name = "Default", IsDefault = true },
                new BoneScaleController.ScalePreset { Name = "Tall", Hips = new Vector2(2f, 4f), Spine = new Vector2(1f, 2f) },
            };
            go.SetActive(true);
            return c;
        }

        [Fact]
        public void PresetByNameScalesBonesAgainstTheirParentAndRestores()
        {
            var c = Build(out var hips, out var spine, out var chest);
            // The lowercase name still selects "Tall".
            c.ApplyPreset("tall");
            Assert.Equal(new Vector3(2f, 4f, 2f), hips.localScale);
            // A preset Vector2 (x, y) becomes scale (x, y, x), and a child takes its own scale
            // divided by its root's. So spine is (1,2,1)/(2,4,2) = (0.5,0.5,0.5), and chest is
            // (1,1,1)/(1,2,1) = (1,0.5,1).
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), spine.localScale);
            Assert.Equal(new Vector3(1f, 0.5f, 1f), chest.localScale);
            c.DisableScale();
            Assert.Equal(Vector3.one, hips.localScale);
            c.RestoreScale();
            Assert.Equal(new Vector3(2f, 4f, 2f), hips.localScale);
        }

        [Fact]
        public void UnknownPresetLeavesNothingToRestore()
        {
            var c = Build(out var hips, out _, out _);
            c.ApplyPreset("Tall");
            // An unknown name drops the remembered Tall preset, so RestoreScale has nothing to
            // bring back.
            c.ApplyPreset("Giant");
            c.DisableScale();
            c.RestoreScale();
            Assert.Equal(Vector3.one, hips.localScale);
        }
    }
}
