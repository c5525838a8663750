/*
 * Handles app-wide input. Escape quits in a built player, and Space toggles the GUI root. Viewport
 * pointer events tell a tap from a drag, then raycast onto terrain layer 8. A terrain tap sends
 * the avatar there through SendMessage, or shows it again if it was hidden. A tap that misses the
 * terrain hides the avatar and its lat/long label. ViewPortPointerDown must run before
 * ViewPortPointerUp because it records the start position. LandMarkDisp is a static flag that any
 * script can read.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppCtrl : MonoBehaviour
{

		public GameObject guiALL;
		public Camera mainCamera;
		public GameObject cameraTarget;
		public GameObject avator;
		public GameObject returnViewButton;
		public Text textDate;
		public Text textTime;

		public static bool LandMarkDisp = true;

		void Start ()
		{
		}

		void Update ()
		{

				//Android Return Key
				if (Input.GetKey (KeyCode.Escape)) {
					// In the editor Escape is ignored so play mode is not ended.
					if (!Application.isEditor) {
						//quit type
						Application.Quit ();
					}
				}

				//スペースキー入力によるGUI表示切り替え
				if (Input.GetKeyDown (KeyCode.Space)) {
						toggleGUI ();
				}

		}

	//GUI表示切り替え
		void toggleGUI ()
		{
				if (guiALL.activeInHierarchy) {
					guiALL.SetActive (false);
				} else {
						guiALL.SetActive (true);
				}
		}

		private bool dragged = false;
		private Vector3 lastMousePosition;

		public void ViewPortPointerDown ()
		{
				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
						// Touch 0 is taken as the pressing finger; ViewPortPointerUp compares its
						// release position against this.
						lastMousePosition = Input.GetTouch (0).position;
				} else {
						lastMousePosition = Input.mousePosition;
				}
		}

		public void ViewPortDrag ()
		{
				dragged = true;
		}

		public void ViewPortPointerUp ()
		{


				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
						// This is a Manhattan distance. For example, moving 12 px right and 10 px
						// down gives 22, which is over 20 and counts as a drag.
						float posDistance = Mathf.Abs (lastMousePosition.x - Input.GetTouch (0).position.x) + Mathf.Abs (lastMousePosition.y - Input.GetTouch (0).position.y);

						//click or drag drag
						if (posDistance > 20) {
								return;
						}

						//look around mode
						if (avator.transform.localScale.x != 1f) {
								// AvatorCtrl.OnMouseEnter enlarges the avatar to 1.2 while the
								// pointer is over it, so a scale other than 1 means this is not a
								// terrain tap.
								return;
						}

				} else {

						//click or drag drag
						if (Input.mousePosition != lastMousePosition) {
								// On desktop any movement at all counts as a drag, unlike the
								// 20-unit tolerance on touch.
								return;
						}

						//look around mode
						if (avator.transform.localScale.x != 1f) {
								return;
						}

				}
			
				Ray ray; 

				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
						ray = mainCamera.ScreenPointToRay (Input.GetTouch (0).position);
				} else {
						ray = mainCamera.ScreenPointToRay (Input.mousePosition);
				}

				RaycastHit hit;
				int layerForRaycast = 1 << 8;//Only conduct raycast to the "Terrain" layer
				// Hits beyond 100 units, or on other layers, go to the else branch and hide the
				// avatar.
				if (Physics.Raycast (ray, out hit, 100, layerForRaycast)) {

						//current view mode
						if (avator.transform.localScale.x == 1f) {

								// AvatorCtrl eases toward this point and starts a coordinate
								// lookup.
								avator.SendMessage ("SetTargetPosition", hit.point);

				//return without return view
				if (avator.GetComponent<Collider> ().enabled == false && mainCamera.GetComponent<UltimateOrbitCamera> ().minDistance > 0f) {

								// This runs when a missed tap left the collider off and the camera
								// is not in close-up, since close-up sets minDistance to 0. The
								// avatar is shown again and snapped to the tapped point.
								avator.GetComponent<Renderer> ().enabled = true;
								avator.GetComponent<Collider> ().enabled = true;
								avator.GetComponent<AvatorCtrl> ().latlongText.gameObject.SetActive (true);

								// SetPosition places the avatar at once, overriding the eased move
								// just requested.
								avator.SendMessage ("SetPosition", hit.point);
						}

						}

				} else {
						// Turning the collider off here is what later lets a terrain tap show the
						// avatar again.
						avator.GetComponent<Renderer> ().enabled = false;
						avator.GetComponent<Collider> ().enabled = false;
						avator.GetComponent<AvatorCtrl> ().latlongText.gameObject.SetActive (false);
				}

		}

		public void ButtonReturnView ()
		{
				// Restores the orbit camera limits and hides the return button.
				avator.SendMessage ("ReturnView");
		}

		public void ToggleLandmarks (bool isON)
		{
				LandMarkDisp = isON;
		}

		public void ToggleCtrlPanel (bool isON)
		{
				// The date and time texts are hidden while the panel is on and shown while it is
				// off.
				if (isON) {
						textDate.enabled = false;
						textTime.enabled = false;

				} else {
						textDate.enabled = true;
						textTime.enabled = true;
				}

		}
}
