// Stand-in for NGUI's UICamera: the camera that last handled an input event and the last thing
// that event hit. There is no input here, so they stay as they are set.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	public static RaycastHit lastHit;
}
