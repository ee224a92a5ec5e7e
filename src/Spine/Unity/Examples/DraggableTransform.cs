/*
 * Moves the object by the mouse's world-space movement since the last frame, but only while the
 * object is being dragged.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
	public class DraggableTransform : MonoBehaviour {
	
		Vector2 mousePreviousWorld;
		Vector2 mouseDeltaWorld;
		Camera mainCamera;

		void Start () {
			mainCamera = Camera.main;
		}

		void Update () {
			Vector2 mousePositionScreen = Input.mousePosition;
			// Using minus the camera's Z as the depth puts the converted point on the world plane
			// Z = 0 when the camera looks along Z.
			Vector2 mousePositionWorld = (Vector2)mainCamera.ScreenToWorldPoint(new Vector3(mousePositionScreen.x, mousePositionScreen.y, -mainCamera.transform.position.z));
			mouseDeltaWorld = mousePositionWorld - mousePreviousWorld;
			mousePreviousWorld = mousePositionWorld;
		}
	
		void OnMouseDrag () {
			transform.Translate(mouseDeltaWorld);
		}
	}

}
