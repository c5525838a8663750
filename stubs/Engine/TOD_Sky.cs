// Stand-in for the TOD_Sky sky asset: only its place.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
	public static TOD_Sky Instance;
	public TOD_WorldParameters World = new TOD_WorldParameters ();
	public TOD_Sky () { Instance = this; }
}

public class TOD_WorldParameters { public float Latitude, Longitude; }
