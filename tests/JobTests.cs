/*
 * Drives the Scene with the same commands as its console host and checks the status lines it
 * returns. GsiServer runs on a free local port as the HTTP proxy, so web requests made through
 * HttpClient are answered locally. xunit builds a new instance for each test, so the constructor
 * gives each test a fresh server, fresh analytics and ad recorders, and a new scene whose
 * construction already runs its first frames. Dispose stops that server. Lookups are made to fail
 * by pointing the proxy at a port where nothing listens.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Each job through the host's scene; static state, so one class: xunit runs its tests one at a time.
public class JobTests : IDisposable
{
	readonly HttpListener server;
	readonly WebProxy proxy;
	readonly Scene scene;

	public JobTests ()
	{
		int port = FreePort ();
		server = GsiServer.Start (port);
		proxy = new WebProxy ("http://127.0.0.1:" + port);
		// DefaultProxy is process-wide, so it also reaches the HttpClient that each WWW creates.
		HttpClient.DefaultProxy = proxy;
		GoogleAnalytics.Client = new GoogleAnalytics ();
		UM_AdManager.instance = new UM_AdManager ();
		scene = new Scene (false);
	}

	public void Dispose () => server.Stop ();

	/// <summary>
	/// Binding to port 0 lets the system choose an unused port, which is read and then released.
	/// </summary>
	static int FreePort ()
	{
		TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint) probe.LocalEndpoint).Port;
		probe.Stop ();
		return port;
	}

	[Fact]
	public void StartLooksUpTheMarkersPlace ()
	{
		Assert.Contains ("Latitude : 35.3333 shown, Longitude : 138.8013 shown | sky 35.3333 138.8013", scene.Status ());
		Assert.Equal (new [] { "LatLong Set" }, GoogleAnalytics.Client.hits);
	}

	[Fact]
	public void TapMovesTheMarkerAndLooksItUp ()
	{
		// Ten pixels right of centre is 0.1 units along x, which raises the longitude from
		// 138.8013 to 138.8074; the label follows to the marker's screen point.
		Assert.Contains ("marker (0.100, 0.000) shown scale 1.0 | label (410, 300) shown | Latitude : 35.3333 shown, Longitude : 138.8074 shown | sky 35.3333 138.8074", scene.Run ("tap 410 300"));
		Assert.InRange (scene.target.transform.position.x, 0.09f, 0.0999f);
	}

	[Fact]
	public void DragsAndTapsOnTheHoveredMarkerDoNotMoveIt ()
	{
		Assert.Contains ("marker (0.000, 0.000)", scene.Run ("drag 400 300 401 300"));
		scene.Run ("enter");
		Assert.Contains ("marker (0.000, 0.000)", scene.Run ("tap 410 300"));
		// A new Scene clears the shared object list, so from here on only the Android scene runs.
		// Its drag of 12 by 9 pixels leaves the marker in place, while a drag of 12 by 8 moves it
		// to the drag's end.
		Scene phone = new Scene (true);
		Assert.Contains ("marker (0.000, 0.000)", phone.Run ("drag 400 300 412 309"));
		Assert.Contains ("marker (0.120, 0.080)", phone.Run ("drag 400 300 412 308"));
	}

	[Fact]
	public void TapOffTheTerrainHidesTheMarkerUntilTheNextTapOnIt ()
	{
		Assert.Contains ("marker (0.000, 0.000) hidden scale 1.0 | label (400, 300) hidden", scene.Run ("tap 50 300"));
		Assert.Contains ("marker (0.500, 0.000) shown scale 1.0 | label (450, 300) shown", scene.Run ("tap 450 300"));
	}

	[Fact]
	public void FailedLookupHidesTheTextsAndKeepsThePlaceUntilTheNextGoodOne ()
	{
		// Nothing listens on a fresh free port, so the lookup fails.
		HttpClient.DefaultProxy = new WebProxy ("http://127.0.0.1:" + FreePort ());
		Assert.Contains ("Latitude : 35.3333 hidden, Longitude : 138.8013 hidden | sky 35.3333 138.8013", scene.Run ("tap 410 300"));
		Assert.Equal ("LatLong Network error", GoogleAnalytics.Client.hits [1]);
		Assert.Equal (138.8013f, scene.marker.Longitude, 0.0001f);
		HttpClient.DefaultProxy = proxy;
		Assert.Contains ("Latitude : 35.3333 shown, Longitude : 138.8074 shown", scene.Run ("tap 410 300"));
	}

	[Fact]
	public void HoverGrowsTheMarker ()
	{
		Assert.Contains ("scale 1.2", scene.Run ("enter"));
		Assert.Contains ("scale 1.0", scene.Run ("exit"));
	}

	[Fact]
	public void ClickZoomsOntoTheMarkerAndReturnViewComesBack ()
	{
		Assert.Matches ("^marker .* hidden .* return view shown \\| camera distance 0.00", scene.Run ("click"));
		Assert.Equal (0, scene.camera.GetComponent<UltimateOrbitCamera> ().zoomSpeed);
		scene.camera.transform.eulerAngles = new Vector3 (60, 45, 5);
		Assert.Matches ("^marker .* shown .* return view hidden \\| camera distance 1.00 pitch 25", scene.Run ("return"));
		Assert.Equal (new Vector3 (25, 45, 5), scene.camera.transform.eulerAngles);
		Assert.Contains ("return view shown", scene.Run ("click"));
	}

	[Fact]
	public void SpaceTogglesTheWholeGui ()
	{
		Assert.Contains ("gui hidden", scene.Run ("key space"));
		Assert.Contains ("gui shown", scene.Run ("key space"));
	}

	[Fact]
	public void EscapeQuitsOutsideTheEditorOnly ()
	{
		// Application's flags are static and outlive each test, so they are set explicitly here.
		Application.hasQuit = false;
		Application.isEditor = true;
		scene.Run ("key escape");
		Assert.False (Application.hasQuit);
		Application.isEditor = false;
		scene.Run ("key escape");
		Assert.True (Application.hasQuit);
	}

	[Fact]
	public void TogglesSetLandmarksAndHideDateAndTime ()
	{
		Assert.Contains ("landmarks off", scene.Run ("landmarks off"));
		Assert.Contains ("landmarks on", scene.Run ("landmarks on"));
		Assert.Contains ("date/time hidden", scene.Run ("panel on"));
		Assert.Contains ("date/time shown", scene.Run ("panel off"));
	}

	[Fact]
	public void OnlyAndroidShowsABanner ()
	{
		Assert.Empty (UM_AdManager.instance.calls);
		new Scene (true);
		Assert.Equal (new [] { "Init", "CreateAdBanner UpperCenter", "ShowBanner 1" }, UM_AdManager.instance.calls);
	}

	[Fact]
	public void AnalyticsButtonSendsItsHit ()
	{
		scene.Run ("button map");
		Assert.Equal ("button-map", GoogleAnalytics.Client.hits [^1]);
	}
}
