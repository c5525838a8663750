/*
 * On Android only, initializes the ad manager at startup and shows a banner anchored at top
 * center.
 */
using UnityEngine;

public class AdCtrl : MonoBehaviour {

	private int bannerID;

	// Use this for initialization
	void Start () {
		if (Application.platform == RuntimePlatform.Android) {

			UM_AdManager.instance.Init();
			bannerID = UM_AdManager.instance.CreateAdBanner( TextAnchor.UpperCenter );

			UM_AdManager.instance.ShowBanner(bannerID);
		}
	}
}
