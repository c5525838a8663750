// The host, Unity's part: builds the scene as the inspector joins it, runs the frames, delivers the commands.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
	public GameObject camera, avator, gui, returnView;
	public CameraTargetCtrl target;
	public AvatorCtrl marker;
	public AppCtrl app;
	public AnalyticsCtrl analytics;

	/// <summary>
	/// Prints the starting status, then answers each input line with the new status or an error,
	/// stopping at end of input or once Application.Quit has set hasQuit.
	/// </summary>
	public static void Main (string [] args)
	{
		Scene scene = new Scene (args.Contains ("--android"));
		Console.WriteLine (scene.Status ());
		string line;
		while (!Application.hasQuit && (line = Console.ReadLine ()) != null)
			Console.WriteLine (scene.Run (line));
	}

	public Scene (bool android)
	{
		// Invariant culture keeps the decimal point in Status and in float.Parse of pointer
		// coordinates, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Empties the global object list and the pending coroutines, so a second Scene in the same
		// process does not run the first one's behaviours.
		PlayerLoop.Clear ();
		Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;

		camera = new GameObject ();
		// Ten units up, looking down: with the Camera's 0.01 units a pixel, screen point (400,
		// 300) lands on x 0, z 0, and (410, 300) on x 0.1.
		camera.transform.position = new Vector3 (0, 10, 0);
		camera.transform.eulerAngles = new Vector3 (90, 0, 0);
		camera.AddComponent<Camera> ();
		camera.AddComponent<UltimateOrbitCamera> ();
		GameObject terrain = new GameObject ();
		terrain.layer = 8;
		// The terrain is 4 by 4 units around the origin, so only screen x 200 to 600 and y 100 to
		// 500 reach it; a tap at (50, 300) misses.
		terrain.AddComponent<Collider> ().size = new Vector3 (4, 0, 4);
		// The sky object is not kept: its constructor stores itself in TOD_Sky.Instance, which
		// Status reads.
		new GameObject ().AddComponent<TOD_Sky> ();
		gui = new GameObject ();
		returnView = new GameObject ();
		returnView.SetActive (false);

		avator = new GameObject ();
		avator.AddComponent<Renderer> ();
		avator.AddComponent<Collider> ().size = new Vector3 (0.2f, 0, 0.2f);
		marker = avator.AddComponent<AvatorCtrl> ();
		marker.mainCamera = camera;
		marker.returnViewButton = returnView;
		marker.textLat = NewText ();
		marker.textLon = NewText ();
		marker.latlongText = new GameObject ().AddComponent<RectTransform> ();
		target = new GameObject ().AddComponent<CameraTargetCtrl> ();
		target.avatorTransform = avator.transform;

		GameObject controls = new GameObject ();
		app = controls.AddComponent<AppCtrl> ();
		app.guiALL = gui;
		app.mainCamera = camera.GetComponent<Camera> ();
		app.avator = avator;
		app.textDate = NewText ();
		app.textTime = NewText ();
		controls.AddComponent<AdCtrl> ();
		analytics = controls.AddComponent<AnalyticsCtrl> ();
		Settle ();
	}

	static Text NewText () => new GameObject ().AddComponent<Text> ();

	public string Run (string line)
	{
		string [] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		// Read before the command runs, so enter and click are judged by the collider state that
		// the previous command left.
		bool hit = avator.GetComponent<Collider> ().enabled;
		try {
			switch (w.FirstOrDefault ()) {
			case "tap":
				Pointer (w, 1);
				app.ViewPortPointerDown ();
				app.ViewPortPointerUp ();
				break;
			case "drag":
				Pointer (w, 1);
				app.ViewPortPointerDown ();
				Pointer (w, 3);
				app.ViewPortDrag ();
				app.ViewPortPointerUp ();
				break;
			// Unity sends these only while the marker's collider is on.
			case "enter": if (hit) avator.SendMessage ("OnMouseEnter"); break;
			case "click": if (hit) avator.SendMessage ("OnMouseUpAsButton"); break;
			case "exit": avator.SendMessage ("OnMouseExit"); break;
			case "return": if (returnView.activeInHierarchy) app.ButtonReturnView (); break;
			// Parsing ignores case, so "key space" gives KeyCode.Space; the key counts as pressed
			// for one frame only, because PlayerLoop.Frame resets it to None.
			case "key": Input.key = Enum.Parse<KeyCode> (w [1], true); break;
			case "landmarks": app.ToggleLandmarks (w [1] == "on"); break;
			case "panel": app.ToggleCtrlPanel (w [1] == "on"); break;
			case "button": analytics.SendScreenButton (w [1]); break;
			default: return "unknown command: " + line;
			}
		} catch (Exception e) when (e is IndexOutOfRangeException or FormatException or ArgumentException) {
			return "unknown command: " + line;
		}
		Settle ();
		return Status ();
	}

	static void Pointer (string [] w, int i) => Input.mousePosition = new Vector3 (float.Parse (w [i]), float.Parse (w [i + 1]), 0);

	void Settle ()
	{
		// Runs at least 60 frames, then keeps going while any coroutine is pending or the marker
		// has not reached its target position.
		for (int i = 0; i < 60 || PlayerLoop.Busy || avator.transform.position != marker.targetPosition; i++) {
			PlayerLoop.Frame ();
			Thread.Sleep (1);
		}
	}

	static string Shown (bool shown) => shown ? "shown" : "hidden";

	public string Status ()
	{
		Vector3 m = avator.transform.position, l = marker.latlongText.position;
		return $"marker ({m.x:0.000}, {m.z:0.000}) {Shown (avator.GetComponent<Renderer> ().enabled)} scale {avator.transform.localScale.x:0.0}"
			+ $" | label ({l.x:0}, {l.y:0}) {Shown (marker.latlongText.gameObject.activeInHierarchy)}"
			+ $" | {marker.textLat.text} {Shown (marker.textLat.enabled)}, {marker.textLon.text} {Shown (marker.textLon.enabled)}"
			+ $" | sky {TOD_Sky.Instance.World.Latitude:0.0000} {TOD_Sky.Instance.World.Longitude:0.0000}"
			+ $" | gui {Shown (gui.activeInHierarchy)}, date/time {Shown (app.textDate.enabled)}, return view {Shown (returnView.activeInHierarchy)}"
			+ $" | camera distance {camera.GetComponent<UltimateOrbitCamera> ().distance:0.00} pitch {camera.transform.eulerAngles.x:0}"
			+ $" | landmarks {(AppCtrl.LandMarkDisp ? "on" : "off")}";
	}
}
