using UnityEngine;

namespace GameKit.IO
{
    /// <summary>
    /// button holds one bit per Unity Input mouse button number (bit i for button i), so buttons
    /// pressed together arrive in one call.
    /// </summary>
    public interface MouseDelegate
    {

       void OnMouseButtonDown(int button, Vector3 MousePosition);
       void OnMouseButtonUp(int button, Vector3 MousePosition);
       void OnMouseButton(int button, Vector3 MousePosition);
 
       void OnMouseScrollWheel(float distance, Vector3 MousePisition);
    }
}
