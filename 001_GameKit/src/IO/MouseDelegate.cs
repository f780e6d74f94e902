using UnityEngine;

namespace GameKit.IO
{
    /// <summary>
    /// Button indices follow Unity's Input mouse button numbers.
    /// </summary>
    public interface MouseDelegate
    {

       void OnMouseButtonDown(int button, Vector3 MousePosition);
       void OnMouseButtonUp(int button, Vector3 MousePosition);
       void OnMouseButton(int button, Vector3 MousePosition);
 
       void OnMouseScrollWheel(float distance, Vector3 MousePisition);
    }
}
