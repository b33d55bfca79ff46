using UnityEngine;

// tilts the browser window while it is dragged
public class WindowDragTilt : MonoBehaviour
{
}
