// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers that converts to and from int.
// Only Unity's built-in layers have names (Default 0, TransparentFX 1, Ignore Raycast 2, Water 4, UI 5).
namespace UnityEngine
{
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The layer index of a built-in layer name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return System.Array.IndexOf(names, layerName);
        }

        public override string ToString() { return m_Mask.ToString(); }
    }
}
