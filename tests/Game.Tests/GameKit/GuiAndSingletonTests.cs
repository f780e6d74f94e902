// The GUI manager with a panel from the shipped views, and singletons released at quit.
using GameKit.Base;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameKitTests
{
    public class GuiAndSingletonTests
    {
        /// <summary>
        /// Counts Release calls after base.Release has run, so the quit test can see how often the
        /// surviving instance was released.
        /// </summary>
        class ReleaseProbe : Singleton<ReleaseProbe>
        {
            public int released;

            public override void Release()
            {
                base.Release();
                released++;
            }
        }

        [Fact]
        public void PanelsOpenReopenAutoRecycleCloseAndCreate()
        {
            Kit.Fresh();
            var gui = Singleton<UnityGuiManager>.Instance;
            gui.Init(new Vector2(1920, 1080));
            // 1080 px high at 100 px per world unit gives half-height 1080 / 2 / 100 = 5.4.
            Assert.Equal(5.4f, gui.uiCamera.orthographicSize, 3);
            Assert.Equal(gui.transform, gui.mainCanvas.transform.parent);
            Assert.Equal(1, gui.forwardCanvas.sortingOrder);

            var panel = gui.OpenPanel("FPS", false);
            Assert.Equal(gui.forwardCanvas.transform, panel.transform.parent);
            Assert.True(gui.ExistPanel("FPS"));
            // Reopening recycles the tracked panel and the pool hands the same object out again.
            Assert.Same(panel, gui.OpenPanel("FPS", false));
            Assert.True(panel.activeSelf);

            // The float overload gives a second object under mainCanvas; running 0.7, past the 0.5
            // given, finds it deactivated and back under the ObjectPool while the tracked panel
            // stays open.
            var flying = gui.OpenPanel("FPS", 0.5f);
            Assert.NotSame(panel, flying);
            Assert.Equal(gui.mainCanvas.transform, flying.transform.parent);
            EngineLoop.Run(0.7f);
            Assert.False(flying.activeSelf);
            Assert.Equal(ObjectPool.Instance.transform, flying.transform.parent);
            Assert.True(panel.activeSelf);

            // Closing with false deactivates and forgets the panel, and the next open returns one
            // of the two existing objects instead of a new one.
            gui.ClosePanel("FPS", false);
            Assert.False(panel.activeSelf);
            Assert.False(gui.ExistPanel("FPS"));
            var again = gui.OpenPanel("FPS", true);
            Assert.True(again == panel || again == flying);
            // Unity objects compare equal to null once destroyed, which happens at a frame's end,
            // so the step comes before checking that both, the pooled one included, are gone.
            gui.ClosePanel("FPS", true);
            EngineLoop.Step();
            Assert.True(panel == null && flying == null);

            var holder = new GameObject("holder").transform;
            var item = gui.CreateUI("FPS", holder);
            Assert.Equal(holder, item.transform.parent);
            Assert.True(item.activeInHierarchy);

            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            camera.orthographic = true;
            camera.orthographicSize = 5.4f;
            camera.transform.position = new Vector3(0, 0, -10);
            var rect = (RectTransform)item.transform;
            gui.ConvertToCanvas(rect, new Vector3(1, 0, 0));
            // One world unit is 100 px on a 1080 px high screen, and the canvas matches 1920x1080.
            Assert.Equal(100, rect.anchoredPosition.x, 2);
            Assert.Equal(0, rect.anchoredPosition.y, 2);
        }

        [Fact]
        public void SingletonsLiveUnderSingletonParentAndAreReleasedAtQuit()
        {
            Kit.Fresh();
            // Generic and derived Instance return one object, named after the type and parented to
            // SingletonParent, which sits at the scene root.
            var probe = ReleaseProbe.Instance;
            Assert.Same(probe, Singleton<ReleaseProbe>.Instance);
            Assert.Equal(SingletonParent.Instance.transform, probe.transform.parent);
            Assert.Null(SingletonParent.Instance.transform.parent);
            Assert.Equal("ReleaseProbe", probe.name);

            // Once the destroy is applied, Instance builds a new object rather than return the
            // destroyed one.
            Object.Destroy(probe.gameObject);
            EngineLoop.Step();
            var second = ReleaseProbe.Instance;
            Assert.NotSame(probe, second);

            // Quit released the live instance exactly once and set hasQuit.
            EngineLoop.Quit();
            Assert.Equal(1, second.released);
            Assert.True(EngineLoop.hasQuit);
        }
    }
}
