// Stand-in for the UltimateOrbitCamera asset: only its distance, which eases toward its target.
using UnityEngine;

public class UltimateOrbitCamera : MonoBehaviour
{
	public float distance = 1, minDistance = 1, targetDistance = 1, zoomSpeed = 1;

	void Update ()
	{
		distance += (targetDistance - distance) * Time.deltaTime * 3;
		if (distance < minDistance) distance = minDistance;
	}
}
