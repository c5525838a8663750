// Stand-in for the UM_AdManager ad service: it shows no ad, it prints and records what it is asked.
using System.Collections.Generic;
using UnityEngine;

public class UM_AdManager
{
	public static UM_AdManager instance = new UM_AdManager ();
	public List<string> calls = new List<string> ();
	int banners;

	void Record (string call) { Debug.Log ("Ad: " + call); calls.Add (call); }
	public void Init () { Record ("Init"); }
	public int CreateAdBanner (TextAnchor anchor) { Record ("CreateAdBanner " + anchor); return ++banners; }
	public void ShowBanner (int id) { Record ("ShowBanner " + id); }
}
