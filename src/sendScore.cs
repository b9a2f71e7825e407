/*
 * Submits the current score under the name saved at registration. Start fills the name field from
 * the namePlayer preference. A tap on "send" posts the lower-cased name with the currentScore
 * preference, and WaitForRequest passes the reply to next(). next() shows a result panel, may
 * store a parsed score and sets submitted. The sending flag prevents overlapping requests, and
 * panels are shown at x 0 and put back at x -1.955184, as on the registration screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class sendScore : MonoBehaviour {
	
	
	/// <summary>
	/// Request from the latest POST, read by next() once WaitForRequest resumes.
	/// </summary>
	private WWW  www1;
	string nameInput = string.Empty;
	public Font font ;
	bool sending=false;
	/// <summary>
	/// Set by any of the four result replies; from then on Escape loads start instead of finish.
	/// </summary>
	bool submitted=false;
	static Dictionary<string, int> ac;
	// Use this for initialization
	void Start ()
	{
		// Empty when no registration has stored namePlayer, in which case a send tap shows the
		// name panel instead of posting.
		nameInput = PlayerPrefs.GetString("namePlayer");
	}
	//Post 
	public WWW POST(string url, string Field, string fieldValue)
	{
		WWWForm form = new WWWForm();
		form.AddField( Field, fieldValue );
		WWW www = new WWW( url , form);        
		StartCoroutine(WaitForRequest(www));
		return www;
	}
	
	/// <summary>
	/// Same flow as registration: an error shows the warning panel and clears sending, success
	/// calls next(), and Loading always returns to z -5.
	/// </summary>
	private  IEnumerator  WaitForRequest(WWW www) {
		www1= www;
		yield return www;
		// check for errors
		if (www.error == null)  	
		
		{	next();
			
		} else { iTween.MoveTo(GameObject.Find("warning") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
			Debug.Log("WWW Error: "+ www.error);
			sending=false;
			
		}
		GameObject.Find("Loading").transform.position = new Vector3(GameObject.Find("Loading").transform.position.x , GameObject.Find("Loading").transform.position.y , -5)  ; 
		
	}
	/// <summary>
	/// Resets top and down to white, then shows the inter panel whenever the device is not on
	/// Wi-Fi, even though a reply did arrive.
	/// </summary>
	void next(){
		  GameObject.Find("top").renderer.material.color = Color.white;
            GameObject.Find("down").renderer.material.color = Color.white;
		iTween.MoveTo(GameObject.Find("warning") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
		if (iPhoneSettings.internetReachability != iPhoneNetworkReachability.ReachableViaWiFiNetwork)
		{
			iTween.MoveTo(GameObject.Find("inter") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
		}
		// Reply tokens are tested in a fixed order and only the first match runs; ScorePlayer is
		// written only for ScoreButNotRecord and NewRecordAndScore.
		string answer = www1.text ;
		sending=false;
		print(answer);
		if (answer.Contains("Con.Failed")){
		iTween.MoveTo(GameObject.Find("warning") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
		}else if (answer.Contains("ScoreButNotRecord")){
			iTween.MoveTo(GameObject.Find("ScnortRe") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
				
			PlayerPrefs.SetString("namePlayer" ,nameInput );
			
			GameObject.Find("down").renderer.material.color = Color.green;
			
			iTween.MoveTo(GameObject.Find("back") , new Vector3(0 , 0 , -7.661197f) , 0.5f);
			submitted=true;
		iTween.MoveTo(GameObject.Find("signout") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
		iTween.MoveTo(GameObject.Find("send") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
			// Stores the number that follows the third '*' in the reply, as parsed by GetScore.
			PlayerPrefs.SetFloat("ScorePlayer" , GetScore(answer));
			
			print(GetScore(answer));
			
		}
		else if (answer.Contains("RecordButNotScore")){
			iTween.MoveTo(GameObject.Find("RenotSc") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
			
			PlayerPrefs.SetString("namePlayer" ,nameInput );
			
			GameObject.Find("down").renderer.material.color = Color.green;
			
			iTween.MoveTo(GameObject.Find("back") , new Vector3(0 , 0 , -7.661197f) , 0.5f);
			submitted=true;
		iTween.MoveTo(GameObject.Find("signout") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
		iTween.MoveTo(GameObject.Find("send") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
			
			
		}else if (answer.Contains("NewRecordAndScore")){
			iTween.MoveTo(GameObject.Find("ReSc") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
			
			
			PlayerPrefs.SetString("namePlayer" ,nameInput );
			
			GameObject.Find("down").renderer.material.color = Color.green;
			
			iTween.MoveTo(GameObject.Find("back") , new Vector3(0 , 0 , -7.661197f) , 0.5f);
			submitted=true;
		iTween.MoveTo(GameObject.Find("signout") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
		iTween.MoveTo(GameObject.Find("send") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
			PlayerPrefs.SetFloat("ScorePlayer" , GetScore(answer));
			
			print(GetScore(answer));
			
		}else if (answer.Contains("NotRecordNotScore")){
			iTween.MoveTo(GameObject.Find("notReSc") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
			
			
			PlayerPrefs.SetString("namePlayer" ,nameInput );
			
			// Only this result colours down red; the other three colour it green.
			GameObject.Find("down").renderer.material.color = Color.red;
			
			iTween.MoveTo(GameObject.Find("back") , new Vector3(0 , 0 , -7.661197f) , 0.5f);
			submitted=true;
		iTween.MoveTo(GameObject.Find("signout") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
		iTween.MoveTo(GameObject.Find("send") , new Vector3(0 , -1 , -7.661197f) , 0.5f);
			
		}else if (answer.Contains("RegisterFirst")){
		// Shown when the reply asks for registration; top turns red and submitted stays false.
		iTween.MoveTo(GameObject.Find("senfe") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
			
		GameObject.Find("top").renderer.material.color = Color.red;
		}
	}
	
	
	void Update () {
		 
		if(Input.GetKeyDown(KeyCode.Escape)){ 
			if (!submitted){
			Application.LoadLevel("finish");
			}else{
			Application.LoadLevel("start");	
			}
		}
		if(Input.touchCount > 0) {
			 
			foreach (Touch touch in Input.touches) {
				
				
				
				Ray ray = Camera.main.ScreenPointToRay(touch.position);
				
				RaycastHit hit;
				
				if(touch.phase ==TouchPhase.Ended) 
				{
					
					if (Physics.Raycast(ray,out hit)) {
						
						
						switch(hit.collider.gameObject.name) {
						case "send":
						print("S");
							
			
					// Clears the senfe and warning panels before each attempt so an old message
					// does not stay up.
					iTween.MoveTo(GameObject.Find("senfe") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
					iTween.MoveTo(GameObject.Find("warning") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
							
							// An empty name shows the name panel and blocks posting; any non-empty
							// name passes here, with no 3-character minimum.
							if(nameInput == string.Empty){
							iTween.MoveTo(GameObject.Find("name") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
							
							}
							hit.collider.gameObject.transform.localScale = new Vector3(.23f , .23f, .23f); 
							
							if(nameInput != string.Empty && !sending)
							{       sending=true;
							GameObject.Find("Loading").transform.position = new Vector3(GameObject.Find("Loading").transform.position.x , GameObject.Find("Loading").transform.position.y , -7.765907f)  ; 
							// Lower-cases the field itself, so the GUI also shows the lower-case
							// name afterwards.
							nameInput = nameInput.ToLower();
								
								
								// Posts name*score, where score is the currentScore integer
								// preference, 0 if it was never set.
								POST("http://numbers-league.example/games/numbersgame/league.php", "submitScore" , nameInput+"*"+ PlayerPrefs.GetInt("currentScore") );
								
			
							}
							
							
							break; 
							
							
							// signout loads the submit scene and back loads start, each after
							// resetting its scale to 0.23.
							case "signout":hit.collider.gameObject.transform.localScale = new Vector3(.23f , .23f, .23f);
							
							
							Application.LoadLevel("submit");
							
							
							break; 
							
							case "back": hit.collider.gameObject.transform.localScale = new Vector3(.23f , .23f, .23f);
							
							
							
							Application.LoadLevel("start");
							break; 
							
						case "warning" :iTween.MoveTo(GameObject.Find("warning") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
							
						case "senfe" :iTween.MoveTo(GameObject.Find("senfe") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;

						case "ScnortRe" :iTween.MoveTo(GameObject.Find("ScnortRe") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
						case "RenotSc" :iTween.MoveTo(GameObject.Find("RenotSc") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
						case "notReSc" :iTween.MoveTo(GameObject.Find("notReSc") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
						case "ReSc" :iTween.MoveTo(GameObject.Find("ReSc") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
						case "name" :iTween.MoveTo(GameObject.Find("name") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
							case "inter" :iTween.MoveTo(GameObject.Find("inter") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
							
							case "Cube" :Application.OpenURL("http://numbers-league.example/members/Game/ads/numberGameADS.html");
						break;
						}
					}
				}
				
				
				if(touch.phase ==TouchPhase.Began) 
				{
					
					if (Physics.Raycast(ray,out hit)) {
						// Touch-down feedback: a button at 0.23 shrinks to 0.22 until the touch
						// ends.
						if(hit.collider.gameObject.transform.localScale == new Vector3(.23f , .23f, .23f)){
							hit.collider.gameObject.transform.localScale = new Vector3(.22f , .22f , .22f);
						}
						
						
					}
				}
				
			}
			
		}
	}
	
	
	void OnGUI(){
		GUIStyle label_style = new GUIStyle();
		label_style.fontSize =23 ;
		label_style.font = font;
		label_style.normal.textColor = Color.white ;
		// Same 320 by 480 virtual layout as the registration screen.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 320.0f, Screen.height / 480.0f, 1)); 
		
		GUI.Label (new Rect(6,68,100,100), "Name : " ,label_style);
		nameInput = GUI.TextField(new Rect(82,68,240,50), nameInput , label_style);
			// Shows the same currentScore value that a send tap posts.
			GUI.Label (new Rect(5,135,Screen.width, 50) , "Record : " + PlayerPrefs.GetInt("currentScore").ToString() ,label_style);
		
	}
		/// <summary>
		/// Walks the string one character at a time counting '*', and at the third one parses
		/// everything after it. For "a*b*c*42" the third '*' is at index 5, so "42" yields 42. With
		/// fewer than three '*' it returns 0; if the text after the third '*' is not a number,
		/// including when it holds another '*', float.Parse throws.
		/// </summary>
		private float GetScore (string str){
		int indx = 0;float scor=0;
		for (int i = 0 ; i< str.Length ; i++){
			if (str.Substring(i , 1) == "*"){
			indx = indx+1;
				if (indx == 3){
				scor = float.Parse(str.Substring(i+1 , str.Length-(i+1)));
				}
			}
		}
		return  scor;
	}
}
