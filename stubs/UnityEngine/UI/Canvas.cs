// Stand-in for Unity's Canvas, and UnityEngine.UI CanvasScaler, GraphicRaycaster and ScrollRect: they keep their
// settings; nothing is laid out, scaled, scrolled or hit-tested.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [SerializeField]
        private RenderMode m_RenderMode;
        [SerializeField]
        private Camera m_Camera;
        [SerializeField]
        private int m_SortingOrder;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// The only mode is ScaleWithScreenSize, which is also the default, while Unity's
        /// CanvasScaler starts in ConstantPixelSize and also offers ConstantPhysicalSize.
        /// </summary>
        public enum ScaleMode { ScaleWithScreenSize }

        /// <summary>
        /// Unity's Expand and Shrink match modes are not offered, but the default,
        /// MatchWidthOrHeight, is the same as Unity's.
        /// </summary>
        public enum ScreenMatchMode { MatchWidthOrHeight }

        [SerializeField]
        private ScaleMode m_UiScaleMode;
        [SerializeField]
        private Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField]
        private ScreenMatchMode m_ScreenMatchMode;
        [SerializeField]
        private float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode
        {
            get { return m_UiScaleMode; }
            set { m_UiScaleMode = value; }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public ScreenMatchMode screenMatchMode
        {
            get { return m_ScreenMatchMode; }
            set { m_ScreenMatchMode = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private float m_VerticalNormalizedPosition = 1f;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        // 1 is the top, 0 the bottom; only remembered.
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }
    }
}
