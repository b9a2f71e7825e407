/*
 * On Wi-Fi, Start posts a fixed package identifier to the version endpoint; after a successful
 * reply checkversion compares the returned text with ver and, if they differ, brings object "1"
 * forward to z -9.325442.
 */
using UnityEngine;
using System.Collections;

public class vertion : MonoBehaviour {
	private WWW  www1;
	string ver="1.0.6";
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
		
		{ 
			checkversion();
			
		}
		
	}
	private void checkversion(){
		// The comparison is exact, so any extra whitespace in the reply also counts as a mismatch.
		if (ver != www1.text){
		GameObject.Find("1").transform.position = new Vector3(GameObject.Find("1").transform.position.x , GameObject.Find("1").transform.position.y , -9.325442f)  ; 
		}
	}
	
	void Start () {
		if (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork){
			POST("http://numbers-league.example/members/Game/version.php", "version" , "com.Telranix.NumbersGame");
		}
	}

}
