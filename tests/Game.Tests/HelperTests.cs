/*
 * Covers a set of shared helpers and small components: the LayerMask membership test, running
 * nested coroutines to completion, and the plane-against-box test of the billboard renderer. It
 * also checks that renderer's threaded draw batching, HUD parts reacting to gameplay settings, and
 * the culture set by loading the game. Several tests build objects inactive, wire their references
 * and only then activate them. This ensures the components' enable code runs once everything is
 * assigned.
 */
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HelperTests : SceneTest
    {
        [Fact]
        public void LayerMaskContainsOnlyItsLayers()
        {
            // Bits 3 and 8 give a mask value of 8 + 256 = 264, so Contains(8) finds its bit set
            // and Contains(4) does not.
            LayerMask mask = (1 << 3) | (1 << 8);
            Assert.True(mask.Contains(8));
            Assert.False(mask.Contains(4));
        }

        [Fact]
        public void CompleteRunsNestedEnumeratorsToTheEnd()
        {
            var log = new System.Collections.Generic.List<int>();
            IEnumerator Inner() { log.Add(2); yield return null; log.Add(3); }
            IEnumerator Outer() { log.Add(1); yield return Inner(); log.Add(4); }
            // Complete has to step into the yielded inner enumerator. If it treated that
            // enumerator as a plain value, the log would read 1, 4 instead of 1, 2, 3, 4.
            Outer().Complete();
            Assert.Equal(new[] { 1, 2, 3, 4 }, log);
        }

        [Fact]
        public void FrustumTestTellsInsideIntersectAndOutside()
        {
            // A box between x = -10 and x = 10.
            var planes = new[] { new Plane(Vector3.right, 10f), new Plane(Vector3.left, 10f) };
            // The unit box at the origin spans -0.5 to 0.5 and lies fully inside. The box centred
            // at x = 20 spans 19.5 to 20.5, beyond x = 10. The min/max pair runs from x = 9 to 11
            // and straddles the x = 10 plane.
            var inside = new Bounds(Vector3.zero, Vector3.one);
            var outside = new Bounds(new Vector3(20f, 0f, 0f), Vector3.one);
            Vector3 min = new Vector3(9f, 0f, 0f), max = new Vector3(11f, 1f, 1f);
            Assert.Equal(FakeBillboardBatchRenderer.TestPlanesResults.Inside, FakeBillboardBatchRenderer.TestPlanesAABBInternalFast(planes, ref inside));
            Assert.Equal(FakeBillboardBatchRenderer.TestPlanesResults.Outside, FakeBillboardBatchRenderer.TestPlanesAABBInternalFast(planes, ref outside));
            Assert.Equal(FakeBillboardBatchRenderer.TestPlanesResults.Intersect, FakeBillboardBatchRenderer.TestPlanesAABBInternalFast(planes, ref min, ref max, true));
        }

        [Fact]
        public void BillboardsInsideTheCameraViewAreDrawnInOneBatchByOneWorkerUntilDisabled()
        {
            var cameraObject = new GameObject("Camera");
            // The camera object stays inactive until Main is assigned, so the accessor's
            // activation code runs with the camera already set.
            cameraObject.SetActive(false);
            cameraObject.AddComponent<MainCameraAccessor>().Main = cameraObject.AddComponent<Camera>();
            cameraObject.SetActive(true);
            var billboards = new GameObject("Billboards");
            billboards.SetActive(false);
            var batch = billboards.AddComponent<FakeBillboardBatchRenderer>();
            var mesh = new FakeBillboardBatchRenderer.InstancedMeshDescription { MeshRenderer = billboards.AddComponent<MeshRenderer>(), Mesh = new Mesh(), Materials = new[] { new Material() }, Bounds = new Bounds(Vector3.zero, Vector3.one) };
            // The default camera sits at the origin looking along +z, so the instances at z = 50
            // and z = 80 are in view and the one at z = -50 is behind it.
            foreach (float z in new[] { 50f, -50f, 80f })
            {
                mesh.Transforms.Add(Matrix4x4.TRS(new Vector3(0f, 0f, z), Quaternion.identity, Vector3.one));
            }
            batch.Meshes = new System.Collections.Generic.List<FakeBillboardBatchRenderer.InstancedMeshDescription> { mesh };
            // Clearing the recorded draw calls ensures the assertions see only this renderer's
            // submissions.
            Graphics.DrawCalls.Clear();
            billboards.SetActive(true);
            // Culling runs on a worker thread, so the result arrives asynchronously. The loop
            // polls for up to 2000 frames with short sleeps and stops once a draw of two instances
            // shows up.
            for (int i = 0; i < 2000 && !Graphics.DrawCalls.Exists(call => call.count == 2); i++)
            {
                System.Threading.Thread.Sleep(2);
                Engine.Frame();
            }
            // The private worker thread is read by reflection so the test can check that disabling
            // ends it. The Join must succeed within two seconds even though the object is
            // re-enabled straight after.
            var worker = (System.Threading.Thread)typeof(FakeBillboardBatchRenderer).GetField("processingThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(batch);
            billboards.SetActive(false);
            billboards.SetActive(true);
            Assert.True(worker.Join(2000));
            billboards.SetActive(false);

            // The expected draw has submesh 0 and an instance count of 2, and no recorded call may
            // exceed 2. This shows that the instance behind the camera was never drawn.
            Assert.Contains((mesh.Mesh, 0, mesh.Materials[0], 2), Graphics.DrawCalls);
            Assert.All(Graphics.DrawCalls, call => Assert.True(call.count <= 2));
        }

        [Fact]
        public void HudPartFollowsGameplaySettings()
        {
            var go = new GameObject("Compass");
            go.SetActive(false);
            var group = go.AddComponent<CanvasGroup>();
            var visibility = go.AddComponent<HUDVisibility>();
            visibility.Group = group;
            visibility.HUDType = HUDVisibility.EHUDType.ShowCompass;
            // Settings are assigned before activation; the alpha of 1 right after enabling shows
            // the visibility was applied from them on enable.
            SettingsDescription.Settings = new SettingsDescription();
            go.SetActive(true);
            Assert.Equal(1f, group.alpha);
            SettingsDescription.Settings.GameplaySettings.ShowCompass = false;
            GameplayEvents.GameplaySettingsChanged.Trigger(new GameplayEvents.GameplaySettingsChangedEvent());
            Assert.Equal(0f, group.alpha);
            // While the object is inactive, the settings event must leave the alpha at 0 even
            // though the compass is switched back on.
            go.SetActive(false);
            SettingsDescription.Settings.GameplaySettings.ShowCompass = true;
            GameplayEvents.GameplaySettingsChanged.Trigger(new GameplayEvents.GameplaySettingsChangedEvent());
            Assert.Equal(0f, group.alpha);
        }

        [Fact]
        public void LoadingTheGameSetsTheInvariantCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 1.5 formats as "1,5". Expecting "1.5" after Load shows that loading
            // replaced the thread's culture. The finally block restores the previous culture so
            // later tests are not affected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Engine.Load();
                Assert.Equal("1.5", 1.5f.ToString());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
