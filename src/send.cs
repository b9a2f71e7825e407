/*
 * Runs a registration screen: OnGUI draws name and e-mail fields, Update turns taps on scene
 * objects into actions, and a tap on "reg" checks the input and posts it to the league server.
 * POST starts the WaitForRequest coroutine, which on success hands the reply to next() through the
 * shared www1 field. The sending flag blocks a second request until a reply or error arrives. A
 * successful registration sets Wait, which lets Update count timer down and then load the
 * "sendScore" scene. Panels are shown by tweening them to x 0 and put back by tweening them to x
 * -1.955184.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;



public class send : MonoBehaviour {
		
	public Font font ;


	
	/// <summary>
	/// Holds the request started by the latest POST; WaitForRequest stores it before yielding so
	/// next() can read the reply text.
	/// </summary>
	private WWW  www1;
	// text inputs
	
	string nameInput = string.Empty;
	string emailInput = string.Empty;
	string answer = string.Empty;
	/// <summary>
	/// Wait enables the countdown in Update after a successful registration; sending is true from
	/// the moment a request is posted until next() runs or the request fails.
	/// </summary>
	bool Wait = false , sending = false; 
	static Dictionary<string, int> ad;
	/// <summary>
	/// Update lowers this by 0.5 each frame once Wait is set: from 60 it reaches 0 after 120 frames
	/// and -0.5 on the 121st, and the scene changes on the 122nd, so the delay is counted in
	/// frames, not seconds.
	/// </summary>
	float timer = 60 ;
	/// <summary>
	/// Built once when the class is first used, so every EmailIsValid call reuses the same compiled
	/// pattern.
	/// </summary>
	static Regex ValidEmailRegex = CreateValidEmailRegex();
	void Start ()
	{
	
	}
	
	
	
	//Post 
	public WWW POST(string url, string Field, string fieldValue)
	{
		// Sends one form field as an HTTP POST and starts the coroutine before returning, so the
		// caller gets the live request while completion is handled by WaitForRequest.
		WWWForm form = new WWWForm();
		form.AddField( Field, fieldValue );
		WWW www = new WWW( url , form);        
		StartCoroutine(WaitForRequest(www));
		return www;
	}
	
	/// <summary>
	/// Without an error the reply goes to next(); with one, the warning panel is shown, the error
	/// logged and sending cleared so another tap can retry. Either way Loading goes back to z -5,
	/// undoing the z -7.765907 set when the request started.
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
	/// Reads the reply by substring in the order Reg.Sucs, Reg.Failed, Con.Failed, so a reply
	/// holding more than one token takes the first matching branch; a reply with none of them only
	/// puts the warning panel back and clears sending.
	/// </summary>
	void next(){
		iTween.MoveTo(GameObject.Find("warning") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
		sending=false;
		answer = www1.text ;
		print(answer);
		if (answer.Contains("Reg.Sucs")){
		iTween.MoveTo(GameObject.Find("reg_succs") , new Vector3(0, 0.9401388f, -7.624856f) , 0.5f);
			
			GameObject.Find("top").renderer.material.color = Color.green;
		GameObject.Find("down").renderer.material.color = Color.green;
			
			// The score screen's Start reads this namePlayer value to fill its name field.
			PlayerPrefs.SetString("namePlayer" ,nameInput );
			
			// Starts the countdown in Update that ends by loading the sendScore scene.
			Wait = true;
			
			
			
			iTween.MoveTo(GameObject.Find("reg") , new Vector3(0, -1, -7.624856f) , 0.5f);
		iTween.MoveTo(GameObject.Find("signin") , new Vector3(0, -1, -7.624856f) , 0.5f);
		}else if (answer.Contains("Reg.Failed")){
		iTween.MoveTo(GameObject.Find("email_name") , new Vector3(0, 0.9401388f, -7.624856f) , 0.5f);
			
		GameObject.Find("top").renderer.material.color = Color.red;
		GameObject.Find("down").renderer.material.color = Color.red;
		}else  if (answer.Contains("Con.Failed")){
		iTween.MoveTo(GameObject.Find("warning") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
		}
			
	}
	
	
	void OnGUI(){
		GUIStyle label_style = new GUIStyle();
		label_style.fontSize =23 ;
		label_style.font = font;
		label_style.normal.textColor = Color.white ;
		// Scales a fixed 320 by 480 layout to the screen: on a 640 by 960 screen both factors are
		// 2, so the name field at x 80, y 68 is drawn at 160, 136.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 320.0f, Screen.height / 480.0f, 1)); 

		GUI.Label (new Rect(6,68,100,100), "Name : " ,label_style);
		GUI.Label (new Rect(5,135,100,100), "E-mail : " ,label_style);
		nameInput = GUI.TextField(new Rect(80,68,240,50), nameInput , label_style);
		emailInput = GUI.TextField(new Rect(80,135,240,50), emailInput , label_style);
			// Filtering runs on every GUI pass right after the field returns, so a removed
			// character disappears as soon as it is typed.
			nameInput = convertText(nameInput);
		GUIStyle message_style = new GUIStyle();
		message_style.fontSize =25 ;
		message_style.font = font;
		message_style.normal.textColor = Color.red ;

	
	}
	static Regex CreateValidEmailRegex(){
		
		string validEmailPattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"	+ @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)"	+ @"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
		return new Regex(validEmailPattern , RegexOptions.IgnoreCase  );
	}
	internal static bool EmailIsValid (string emailAddress){
		return ValidEmailRegex.IsMatch(emailAddress);
	}
	void Update () {

		// Keeps at most 13 characters: a 16-character name is cut to its first 13.
		if (nameInput.Length > 13){
		nameInput = nameInput.Remove(13);
		}

		// Tested before the decrement, so the scene loads on the frame after timer first drops
		// below zero.
		if (timer < 0){
			Application.LoadLevel("sendScore");
		}else if (Wait){
			timer = timer - 0.5f;
		}
		
		// Escape goes to the finish scene at any time, even while a request is pending.
		if(Input.GetKeyDown(KeyCode.Escape)){ 
			Application.LoadLevel("finish");
		}
		if(Input.touchCount > 0) {
			 
			foreach (Touch touch in Input.touches) {
				
				
				
				Ray ray = Camera.main.ScreenPointToRay(touch.position);
				
				RaycastHit hit;
				
				// An ended touch acts as a tap on the first collider the ray hits, and that
				// object's name selects the action.
				if(touch.phase ==TouchPhase.Ended) 
				{
					
					if (Physics.Raycast(ray,out hit)) {
						
						
						switch(hit.collider.gameObject.name) {
						case "reg":
								// Puts the inter, name, email and warning panels back first, so
								// after the checks below at most one of the name, email or inter
								// panels is shown.
								iTween.MoveTo(GameObject.Find("inter") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						 iTween.MoveTo(GameObject.Find("name") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						 iTween.MoveTo(GameObject.Find("email") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						 iTween.MoveTo(GameObject.Find("warning") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
							
				// Checks run in order name, e-mail, Wi-Fi; a name needs at least 3 characters
				// after filtering.
				if(nameInput == string.Empty || nameInput.Length <3){
					iTween.MoveTo(GameObject.Find("name") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
							
				}else if(!EmailIsValid(emailInput) ){
							
					iTween.MoveTo(GameObject.Find("email") , new Vector3(0 , .9401388f,-7.624856f) , 0.5f);
							
				}
							else if (iPhoneSettings.internetReachability != iPhoneNetworkReachability.ReachableViaWiFiNetwork)
		{
			// Shown for any reachability other than Wi-Fi, including a mobile-data connection.
			iTween.MoveTo(GameObject.Find("inter") , new Vector3(0 , .9401388f , -7.624856f) , 0.5f);
		}
			
				
						// Restores the released scale, undoing the 0.22 set when the touch began.
						hit.collider.gameObject.transform.localScale = new Vector3(.23f , .23f, .23f); 
			
							// The request goes out only when the name has 3 or more characters,
							// the e-mail matches the pattern and no earlier request is pending.
							if(nameInput != string.Empty && EmailIsValid(emailInput) && !sending && nameInput.Length >=3){
								// Brings Loading forward to z -7.765907; WaitForRequest returns it
								// to z -5.
								GameObject.Find("Loading").transform.position = new Vector3(GameObject.Find("Loading").transform.position.x , GameObject.Find("Loading").transform.position.y , -7.765907f)  ; 
							sending=true;
							iTween.MoveTo(GameObject.Find("name") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
							   iTween.MoveTo(GameObject.Find("email") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
					 iTween.MoveTo(GameObject.Find("warning") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
					   iTween.MoveTo(GameObject.Find("reg_succs") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
					   iTween.MoveTo(GameObject.Find("email_name") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
							
								
								// Name and e-mail are joined with '*'; convertText removes '*'
								// from the name, so the first '*' in the value separates the two.
								POST("http://numbers-league.example/games/numbersgame/league.php", "registerUser" , nameInput+"*"+emailInput);
							}
							
							
							break; 
							
							
							case "signin": 
							
							
							Application.LoadLevel("sendScore");
							
							
							break; 
							
						// Tapping any of these panels moves it back to x -1.955184, dismissing it.
						case "warning" :iTween.MoveTo(GameObject.Find("warning") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
							
						case "reg_succs" :iTween.MoveTo(GameObject.Find("reg_succs") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
						case "email_name" :iTween.MoveTo(GameObject.Find("email_name") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
						case "email" :iTween.MoveTo(GameObject.Find("email") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
						case "name" :iTween.MoveTo(GameObject.Find("name") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
							
							case "inter" :iTween.MoveTo(GameObject.Find("inter") , new Vector3(-1.955184f , .9401388f , -7.624856f) , 0.5f);
						break;
							
							// Opens a fixed web page in the system browser.
							case "Cube" :Application.OpenURL("http://numbers-league.example/members/Game/ads/numberGameADS.html");
						break;
						}
					}
				}
				
				
				// On touch-down an object at scale 0.23 shrinks to 0.22 as pressed feedback;
				// objects at any other scale are left alone.
				if(touch.phase ==TouchPhase.Began) 
				{
					
					if (Physics.Raycast(ray,out hit)) {
						if(hit.collider.gameObject.transform.localScale == new Vector3(.23f , .23f, .23f)){
							hit.collider.gameObject.transform.localScale = new Vector3(.22f , .22f , .22f);
						}
						
						
					}
				}
				
			}
			
		}
	}

	private string convertText(string nameStr){
		
		
		// Deletes each listed character: Arabic-script letters, several brackets and punctuation
		// marks, '*', '@', '/', '%', ';', spaces and hyphens. Latin letters and digits are kept,
		// so "ab c-1" becomes "abc1".
		nameStr = nameStr.Replace("ا",string.Empty).Replace("آ",string.Empty).Replace("ب",string.Empty).Replace("پ",string.Empty)
			.Replace("ت",string.Empty).Replace("ث",string.Empty).Replace("ج",string.Empty).Replace("چ",string.Empty).Replace("ح",string.Empty)
				.Replace("خ",string.Empty).Replace("د",string.Empty).Replace("ذ",string.Empty).Replace("ر",string.Empty).Replace("ز",string.Empty)
				.Replace("ژ",string.Empty).Replace("س",string.Empty).Replace("ش",string.Empty).Replace("ص",string.Empty).Replace("ض",string.Empty).Replace("ط",string.Empty)
				.Replace("ظ",string.Empty).Replace("ع",string.Empty).Replace("غ",string.Empty).Replace("ف",string.Empty).Replace("ق",string.Empty).Replace("ک",string.Empty)
				.Replace("گ",string.Empty).Replace("ل",string.Empty).Replace("م",string.Empty).Replace("ن",string.Empty).Replace("و",string.Empty).Replace("ه",string.Empty)
				.Replace("ی",string.Empty).Replace("ي",string.Empty).Replace("ئ",string.Empty).Replace("ة",string.Empty).Replace("ؤ",string.Empty).Replace("إ",string.Empty)
				.Replace("أ",string.Empty).Replace("ء",string.Empty).Replace("<",string.Empty).Replace(">",string.Empty).Replace("؟",string.Empty).Replace("ۀ",string.Empty)
				.Replace("آ",string.Empty).Replace("«",string.Empty).Replace("»",string.Empty).Replace(":",string.Empty).Replace("}",string.Empty).Replace("{",string.Empty)
				.Replace("[",string.Empty).Replace("]",string.Empty).Replace(",",string.Empty).Replace("؛",string.Empty).Replace("،",string.Empty).Replace("*",string.Empty)
				.Replace("#",string.Empty).Replace("@",string.Empty).Replace("/",string.Empty).Replace(";",string.Empty).Replace("%",string.Empty).Replace(" ",string.Empty).Replace("-",string.Empty);
		return nameStr;}
}
