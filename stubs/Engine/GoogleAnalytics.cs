// Stand-in for the GoogleAnalytics service: it prints and records each hit.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics
{
	public static GoogleAnalytics Client = new GoogleAnalytics ();
	public List<string> hits = new List<string> ();

	public void SendScreenHit (string name) { Debug.Log ("Analytics: " + name); hits.Add (name); }
}
