/*
 * Reports the Android build serial to the league server once per install. Start reads it only on
 * Wi-Fi and posts it while the serialNumber preference is not "true"; a successful reply sets that
 * preference, so later launches skip the post.
 */
using UnityEngine;
using System.Collections;

public class sendSerial : MonoBehaviour {
	WWW  www1;
	string serial;
	AndroidJavaObject mWiFiManager ;
	public WWW POST(string url, string Field, string fieldValue)
	{
		WWWForm form = new WWWForm();
		form.AddField( Field, fieldValue );
		WWW www = new WWW( url , form);        
		StartCoroutine(WaitForRequest(www));
		return www;
	}
	
	private  IEnumerator  WaitForRequest(WWW www) {
		www1= www;
		yield return www;
		// check for errors
		if (www.error == null)  	
		
		{	PlayerPrefs.SetString("serialNumber" , "true");
			
		}
		
		
	}
	void Start () {
		if (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork){
			try{
				AndroidJavaObject buildClass = new AndroidJavaObject("android.os.Build");
			        serial = buildClass.GetStatic<string>("SERIAL");
			if (PlayerPrefs.GetString("serialNumber") != "true"){
				POST("http://numbers-league.example/games/numbersgame/league.php", "serialDevice" , serial );
			}
			}
			catch{
				// Any exception from the Java calls or from starting the request is caught and
				// only logged.
				print("error");
			}}
	}
	
}
