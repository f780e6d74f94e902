// Stand-in for Unity's UnityEngine.Camera: keeps its settings; Camera.main is the first enabled
// camera, active in the hierarchy, tagged "MainCamera". Screen/world conversions use orthographic
// math for every camera: it sits at transform.position looking down +z (rotation ignored), the
// screen centre maps to its position, and one world unit spans (Screen.height / 2) / orthographicSize
// pixels on both axes (half width = orthographicSize * Screen.width / Screen.height).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_Depth;

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }

        float PixelsPerUnit { get { return Screen.height * 0.5f / m_OrthographicSize; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3(Screen.width * 0.5f + (position.x - cam.x) * ppu,
                               Screen.height * 0.5f + (position.y - cam.y) * ppu,
                               position.z - cam.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3(cam.x + (position.x - Screen.width * 0.5f) / ppu,
                               cam.y + (position.y - Screen.height * 0.5f) / ppu,
                               cam.z + position.z);
        }

        /// <summary>A ray from the screen point on the camera's plane, pointing down +z.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
        }
    }
}
