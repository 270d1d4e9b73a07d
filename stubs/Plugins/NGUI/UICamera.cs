// Stand-in for NGUI's UICamera: the camera that last handled an input event and the last thing
// that event hit. NGUI's own event handling is not rebuilt: the engine's pointer reaches no widget
// (panels' buttons are clicked through their own delegates), so they stay as they are set.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	public static RaycastHit lastHit;
}
