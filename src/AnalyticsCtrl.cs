/*
 * Sends each button press to Google Analytics as a screen hit prefixed "button-".
 */
using UnityEngine;

public class AnalyticsCtrl : MonoBehaviour {

	//ボタンイベント
	public void SendScreenButton(string btn){

		GoogleAnalytics.Client.SendScreenHit("button-" + btn);

	}

}
