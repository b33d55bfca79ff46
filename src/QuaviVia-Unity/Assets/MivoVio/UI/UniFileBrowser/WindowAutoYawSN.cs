using UnityEngine;

// turns the browser window toward the viewer
public class WindowAutoYawSN : MonoBehaviour
{
}
