/*
 * Moves the avatar marker over the terrain and converts its world position to grid coordinates. A
 * remote survey service turns these into latitude and longitude, which are shown on screen and
 * passed to the sky component. AppCtrl drives the avatar through SendMessage calls to
 * SetTargetPosition and SetPosition. Each of these calls restarts the lookup coroutine, so only
 * the latest request completes. Clicking the avatar zeroes the orbit camera's limits for a
 * close-up, and ReturnView restores them. Terrain scale and center are static, shared by every
 * instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Xml;

public class AvatorCtrl : MonoBehaviour
{

		/// <summary>
		/// These multiply world x and z into grid units. For example, x = 0.5 gives 27391 + 0.5 *
		/// 5560.2 = 30171.1.
		/// </summary>
		public static Vector2 terrainScale = new Vector2 (5560.2f, 5528.6f);

		public static float CenterY = -73921f;
		public static float CenterX = 27391f;

		public static Vector2 terrainCenter;

		public GameObject mainCamera;
		public Transform targetObj;
		public GameObject returnViewButton;

		public Vector3 targetPosition;
		public Transform lookAt;
		private Vector3 tempPos;
		private float tempDistance;
		private float tempTargetDistance;
		

		public float GeoPosX, GeoPosY;
		public float Latitude = 35.333263f;
		public float Longitude = 138.8053f;
		public Text textLat;
		public Text textLon;
		public RectTransform latlongText;

		// Use this for initialization
		void Start ()
		{
				terrainCenter = new Vector2 (CenterX, CenterY);

				targetPosition = Vector3.zero;
				targetPosition = transform.position;
				SetPosition (transform.position);
		}
	
		// Update is called once per frame
		void Update ()
		{

				if (transform.position != targetPosition) {
						// The lerp factor deltaTime*3 closes part of the remaining gap each frame,
						// easing out, so exact equality may take many frames.
						transform.position = Vector3.Lerp (transform.position, targetPosition, Time.deltaTime * 3);
				}

				// In close-up, with the camera within 0.2 units and the collider off, the mesh is
				// hidden.
				if (mainCamera.GetComponent<UltimateOrbitCamera> ().distance < 0.2f && gameObject.GetComponent<Collider> ().enabled == false) {
						gameObject.GetComponent<Renderer> ().enabled = false;
				}

				// Keeps the lat/long label 0.3 world units above the avatar, projected to screen
				// space every frame.
				latlongText.position = mainCamera.GetComponent<Camera> ().WorldToScreenPoint (transform.position + new Vector3 (0, 0.3f, 0));
		}

		void SetTargetPosition (Vector3 newPos)
		{

				targetPosition = newPos;

				// For a target at x = -0.2, z = 0.1, GeoPosX = 27391 - 1112.04 = 26278.96 and
				// GeoPosY = -73921 + 552.86 = -73368.14.
				GeoPosX = CenterX + targetPosition.x * terrainScale.x;
				GeoPosY = CenterY + targetPosition.z * terrainScale.y;
                       

				GSIAPIbutton ();
		
		}

		//タッチによる移動
		void SetPosition (Vector3 newPos)
		{

				transform.position = newPos;
				targetPosition = newPos;

				// Unlike SetTargetPosition, this snaps at once and makes the avatar visible and
				// clickable again.
				gameObject.GetComponent<Renderer> ().enabled = true;
				gameObject.GetComponent<Collider> ().enabled = true;

				GeoPosX = CenterX + targetPosition.x * terrainScale.x;
				GeoPosY = CenterY + targetPosition.z * terrainScale.y;
								
				GSIAPIbutton ();
		}

		void OnMouseEnter ()
		{
				// AppCtrl.ViewPortPointerUp also reads this scale to ignore taps while the avatar
				// is hovered.
				transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		}
	
		void OnMouseExit ()
		{
				transform.localScale = Vector3.one;
	
		}

		void OnMouseUpAsButton ()
		{
				// Zeroing these pulls the camera onto the avatar and locks zoom. A minDistance of
				// 0 also stops AppCtrl from re-showing the avatar on a tap.
				mainCamera.GetComponent<UltimateOrbitCamera> ().minDistance = 0;        
				mainCamera.GetComponent<UltimateOrbitCamera> ().targetDistance = 0;             
				mainCamera.GetComponent<UltimateOrbitCamera> ().zoomSpeed = 0;  
				gameObject.GetComponent<Collider> ().enabled = false;
				returnViewButton.SetActive (true);

		}

		public void ReturnView ()
		{

				mainCamera.GetComponent<UltimateOrbitCamera> ().minDistance = 1;        
				mainCamera.GetComponent<UltimateOrbitCamera> ().targetDistance = 1;             
				mainCamera.GetComponent<UltimateOrbitCamera> ().zoomSpeed = 1;  
				gameObject.GetComponent<Collider> ().enabled = true;
				gameObject.GetComponent<Renderer> ().enabled = true;
				returnViewButton.SetActive (false);
				// Resets the pitch to 25 degrees while keeping yaw and roll.
				mainCamera.transform.eulerAngles = new Vector3 (25.0f,mainCamera.transform.eulerAngles.y,mainCamera.transform.eulerAngles.z);
		}

		public void GSIAPIbutton ()
		{
				// Cancels any pending lookup so an older response cannot overwrite newer
				// coordinates.
				StopAllCoroutines ();
				StartCoroutine (GSIaccess ());
		}

		IEnumerator GSIaccess ()
		{

				// GeoPosY feeds publicX and GeoPosX feeds publicY. The "00000" format rounds to an
				// integer padded to five digits, so -73368.14 becomes -73368.
				string url = "http://vldb.gsi.go.jp/sokuchi/surveycalc/surveycalc/xy2bl.pl?refFrame=2&zone=8&publicX=" + GeoPosY.ToString ("00000") + "&publicY=" + GeoPosX.ToString ("00000") + "&outputType=xml";

				WWW www = new WWW (url);
				yield return www;

				Debug.Log (www.text);

				if (!string.IsNullOrEmpty (www.error)) {
						Debug.Log (www.error);
						// On failure the labels are hidden and the previous Latitude and Longitude
						// stay in effect.
						textLat.enabled = false;
						textLon.enabled = false;

						GoogleAnalytics.Client.SendScreenHit ("LatLong Network error");

						yield break;

				}

				//Network available
				if (textLat.enabled == false) {
						// Shows the labels again after an earlier failure.
						textLat.enabled = true;
						textLon.enabled = true;
				}

			
				XmlDocument xmlDoc = new XmlDocument ();
				// A null resolver stops the parser from fetching external DTDs or entities.
				xmlDoc.XmlResolver = null;
				// Malformed text throws here, ending the coroutine before the sky is updated.
				xmlDoc.LoadXml (www.text);

				XmlNodeList nodeLatitude = xmlDoc.GetElementsByTagName ("latitude");
				foreach (XmlNode node in nodeLatitude) {

				Debug.Log ("nodeName : " + node.Name);

						if (node.Name == "latitude") {
								// InvariantCulture parses a '.' decimal point whatever the device
								// locale. If several latitude elements appear, the last one wins.
								Latitude = float.Parse (node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
								textLat.text = "Latitude : " + Latitude.ToString ("00.0000");
						}
				}
			
				XmlNodeList nodeLongitude = xmlDoc.GetElementsByTagName ("longitude");
				foreach (XmlNode node in nodeLongitude) {

						if (node.Name == "longitude") {
								Longitude = float.Parse (node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
								// "000.0000" pads to three integer digits and four decimals, so
								// 35.5 would display as 035.5000.
								textLon.text = "Longitude : " + Longitude.ToString ("000.0000");
						}
				}

				// Only reached after a successful parse, so the sky gets the newly parsed
				// coordinates.
				TOD_Sky.Instance.World.Latitude = Latitude;
				TOD_Sky.Instance.World.Longitude = Longitude;


				GoogleAnalytics.Client.SendScreenHit ("LatLong Set");
		}

}
