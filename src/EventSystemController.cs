/*
 * Client for a remote event service: it gets credentials, fetches the event list and picks at most
 * one banner image per call to loadEventBanner. On Start, a coroutine registers or logs in, which
 * sets isLoggedIn, auth_token and access_id. Only when that succeeds does it load the saved
 * per-event view counts, fetch and parse the events, and pick a banner. The view counts must be
 * loaded before fetching, because parsing adds a save record for each new event id. Results leave
 * through static events, so listeners need no reference to the controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// One event as parsed from the server; now is the server's time and is used instead of the device
/// clock for the start and end check.
/// </summary>
[Serializable]
public class EventData {
	public int event_id;
	public DateTime start_date;
	public DateTime end_date;
	public DateTime now;
	public string repeats;
	public int priority;
	public string type;
	public EventConfigData eventConfigData=new EventConfigData ();

}

/// <summary>
/// delete and disable arrive as strings and are parsed to ints. Banner entries are keyed by Unity
/// SystemLanguage enum names, plus the default language key.
/// </summary>
public class EventConfigData {
	public string default_lang;
	public int delete;
	public int disable;
	public Dictionary<string,EventBannerData>  eventBannerDatas=new Dictionary<string, EventBannerData>();
}

public class EventBannerData {
	public string language;
	public string imgsd;
	public string imghd;
	public string linkurl;
}

/// <summary>
/// Local count of successful banner loads for one event, matched to server events by event_id.
/// </summary>
public class EventSave {
	public int event_id;
	public int shownCount;
}
/// <summary>
/// Credentials returned at registration and reused for later logins.
/// </summary>
public class EventUserData
{
	public string user_name;
	public string user_passwd;
}

public class EventSystemController : MonoBehaviour {
	private const string SAVE_FILE_USERDATA = "EventUserData";
	private const string SAVE_FILE_EVENTSAVEDATA = "EventSave";

	public EventUserData eventUserData{get;set;}
	public List<EventSave> eventSaves{get;set;}
	public List<EventData> eventDatas{get;set;}

	public bool isLoggedIn{get;set;}
	public string auth_token{get;set;}
	public int access_id{get;set;}
	
	public string appBundleID;
	public string appVersion;

	private static EventSystemController _Instance;

	public string apiURLPrefix = "https://api.example/dc/tycoon/api.php";
	//Use this for initialization
	void Awake(){
		// A second controller destroys its own GameObject at once and returns before taking the
		// static instance, so the first controller stays.
		if (FindObjectsOfType (typeof(EventSystemController)).Length > 1) {
			DestroyImmediate (this.gameObject);
			return;
		}
		_Instance = this;
	}

	public static EventSystemController GetInstance()
	{
		return _Instance;
	}

	// The client starts with the scene: register or log in, fetch the events, then load the banner.
	void Start(){
		start();
	}

	public void start(){
		StartCoroutine (EnumStart ());
	}

	IEnumerator EnumStart(){
		yield return StartCoroutine (registerOrLogin ());
		if (isLoggedIn) {
			loadEventSaves();
			yield return StartCoroutine (fetchEvents ());
			loadEventBanner();
		}
	}

	IEnumerator registerOrLogin(){
		//Check Cached ID or Password
		isLoggedIn = false;
		// With saved credentials, these go into the URL path to log in, and status 200 counts as
		// success. Without them, an empty form registers a new user, and status 201 counts as
		// success.
		if (loadUser()) {
			string url=getURL("user",eventUserData.user_name,eventUserData.user_passwd);
			HTTP.Request request = new HTTP.Request("GET", url);
			request.Send();
			while( !request.isDone ) yield return new WaitForEndOfFrame();
			
			// On a transport error nothing is set, so isLoggedIn stays false and EnumStart skips
			// every event step.
			if( request.exception != null ) {
				//error
			} else {
				HTTP.Response response = request.response;
				object j=MiniJSON.jsonDecode(response.Text);
				if(j!=null){
					if(j is IDictionary){
						IDictionary jsonO=(IDictionary)j;
						// MiniJSON decodes numbers as double, so values are unboxed as double
						// first and only then cast to int.
						if((double)jsonO["http_status"]==200){
							isLoggedIn=true;
							auth_token=(string)jsonO["auth_token"];
							access_id=(int)(double)jsonO["access_id"];
							if(OnLoginCompleted!=null)
								OnLoginCompleted();
						}
					}
				}
			}
		} else {
			string url=getURL("user");
			WWWForm form=new WWWForm();
			HTTP.Request request=new HTTP.Request(url,form);
			request.Send();
			while( !request.isDone ) yield return new WaitForEndOfFrame();
			
			if( request.exception != null ) {
				//error
				yield break;
			} 
			HTTP.Response response = request.response;
			object j=MiniJSON.jsonDecode(response.Text);
			if(j!=null){
				if(j is IDictionary){
					IDictionary jsonO=(IDictionary)j;
					if((int)(double)jsonO["http_status"]==201){
						isLoggedIn=true;
						// Credentials are stored only after a 201, so the next launch logs in
						// instead of registering again.
						eventUserData=new EventUserData{user_name=(string)jsonO["user_name"],user_passwd=(string)jsonO["user_passwd"]};
						saveUser();
						auth_token=(string)jsonO["auth_token"];
						access_id=(int)(double)jsonO["access_id"];
						if(OnRegisterCompleted!=null)
							OnRegisterCompleted();
					}
				}
			}
		}
	}
	void saveUser(){
		if(eventUserData==null)
			return;
		ESXMLSerializer.Serialize<EventUserData> (SAVE_FILE_USERDATA, eventUserData);
	}
	bool loadUser(){
		string savePath=LocalSaveConfig.GetSavePath(SAVE_FILE_USERDATA);
		if (ES2.Exists (savePath,LocalSaveConfig.ES2Config)) {
			eventUserData = ESXMLSerializer.Deserialize<EventUserData>(SAVE_FILE_USERDATA);
			return true;
		}
		return false;
	}
	void saveEventSaves(){
		if(eventSaves==null)
			return;
		ESXMLSerializer.Serialize<List<EventSave>> (SAVE_FILE_EVENTSAVEDATA, eventSaves);
	}
	/// <summary>
	/// On first run an empty list is written, so that later launches find the file.
	/// </summary>
	List<EventSave> loadEventSaves()
	{
		string savePath = LocalSaveConfig.GetSavePath (SAVE_FILE_EVENTSAVEDATA);
		if (ES2.Exists (savePath,LocalSaveConfig.ES2Config)) {
			eventSaves = ESXMLSerializer.Deserialize<List<EventSave>> (SAVE_FILE_EVENTSAVEDATA);
		} else {
			eventSaves=new List<EventSave>();
			ESXMLSerializer.Serialize<List<EventSave>> (SAVE_FILE_EVENTSAVEDATA, eventSaves);
		}
		return eventSaves;
	}

	//HTTP Server
	IEnumerator fetchEvents(){
		if (!isLoggedIn)
			yield return null;
		string url=getURL("events",appBundleID,appVersion);

		// The request is signed with HMAC-SHA1, keyed by the ASCII bytes of auth_token, over
		// GETevents plus bundle id plus version. BitConverter yields hex such as AB-0F, which
		// becomes ab0f once the dashes are removed and the case lowered, and it is sent as DCCS
		// access_id:signature.
		HMACSHA1 hmacsha1=new HMACSHA1();
		hmacsha1.Key=Encoding.ASCII.GetBytes(auth_token);
		string signature=BitConverter.ToString(hmacsha1.ComputeHash(Encoding.ASCII.GetBytes("GETevents"+appBundleID+appVersion))).Replace("-",string.Empty).ToLower();
		Hashtable headers=new Hashtable();
		headers.Add("Authorization","DCCS "+access_id+":"+signature);
		
		WWW www=new WWW(url,null,headers);
		yield return www;
		if( www.error != null) {
			
		} else {
			object j=MiniJSON.jsonDecode(www.text);
			// A dictionary reply carries an error string and leaves eventDatas as it was; a list
			// reply replaces eventDatas entirely.
			if(j is IDictionary){
				string error=(string)((IDictionary)j)["error"];
			}else if(j is IList){
				eventDatas=new List<EventData>();
				IList jsonO=(IList)j;
				foreach(var msg in jsonO){
					IDictionary m=(IDictionary)msg;
					EventData eventData=new EventData();
					eventData.event_id=(int)(double)m["event_id"];
					eventData.start_date=DateTime.Parse((string)m["start_date"]);
					eventData.end_date=DateTime.Parse((string)m["end_date"]);
					eventData.now=DateTime.Parse((string)m["now"]);
					eventData.repeats=(string)m["repeats"];
					eventData.priority=(int)(double)m["priority"];
					eventData.type=(string)m["type"];
					eventData.eventConfigData.default_lang=(string)((IDictionary)m["config"])["default_lang"];
					eventData.eventConfigData.delete=int.Parse((string)((IDictionary)m["config"])["delete"]);
					eventData.eventConfigData.disable=int.Parse((string)((IDictionary)m["config"])["disable"]);

					// Each SystemLanguage name found as a key in config becomes a banner entry
					// with SD and HD image URLs and a link.
					string[] langs=Enum.GetNames(typeof(SystemLanguage));
					foreach(string lang in langs){
						if(((IDictionary)m["config"]).Contains(lang)){
							EventBannerData ebData=new EventBannerData();
							ebData.language=lang;
							ebData.imgsd=(string)((IDictionary)((IDictionary)m["config"])[lang])["imgsd"];
							ebData.imghd=(string)((IDictionary)((IDictionary)m["config"])[lang])["imghd"];
							ebData.linkurl=(string)((IDictionary)((IDictionary)m["config"])[lang])["linkurl"];
							eventData.eventConfigData.eventBannerDatas.Add(lang,ebData);
						}
					}
					//재검증
					string defaultLang=eventData.eventConfigData.default_lang;
					// If default_lang is not a SystemLanguage name, its banner is read directly
					// under that key, so a fallback entry still exists.
					if(!eventData.eventConfigData.eventBannerDatas.ContainsKey(defaultLang)){
						IDictionary config=(IDictionary)((IDictionary)m["config"])[defaultLang];
						if(config!=null){
							EventBannerData ebData=new EventBannerData{	language =defaultLang,
								imgsd=(string)config["imgsd"],
								imghd=(string)config["imghd"],	
								linkurl=(string)config["linkurl"],
							};
							eventData.eventConfigData.eventBannerDatas.Add(defaultLang,ebData);
						}
					}

					eventDatas.Add(eventData);
					// Events not yet known locally get a record with shownCount 0, and the list is
					// written to disk after each addition.
					bool isSaved=false;
					foreach(EventSave eSave in eventSaves){
						if(eSave.event_id==eventData.event_id){
							isSaved=true;
						}
					}
					if(!isSaved){
						eventSaves.Add(new EventSave{event_id=eventData.event_id});
						saveEventSaves();
					}
				}
				// Raised only for a list reply, after every event has been parsed.
				if(OnQueryCompleted!=null)
					OnQueryCompleted();

			}
		}
	}

	/// <summary>
	/// Chooses among events whose window contains the server's now and which still have views left,
	/// and prefers the lowest priority value.
	/// </summary>
	public void loadEventBanner(){
		if(eventDatas==null)
			return;
		if(!isLoggedIn)
			return;
		string bannerLanguage=Application.systemLanguage.ToString();
		EventData data=null;
		EventSave save=null;
		foreach(EventData eventData in eventDatas){
			string lang=Application.systemLanguage.ToString();

			if(!(eventData.now>=eventData.start_date && eventData.now<=eventData.end_date))
				continue;
			foreach(EventSave eSave in eventSaves){
				if(eSave.event_id==eventData.event_id){
					int repeatCount;
					// A numeric repeats caps the views: with repeats 3, shownCount 2 still
					// qualifies and 3 does not. A non-numeric value allows a single view. break
					// leaves the save loop, which skips this event.
					if(int.TryParse(eventData.repeats,out repeatCount)){ 
						if(eSave.shownCount>=repeatCount){
							break;
						}
					}
					else{
						if(eSave.shownCount>0)
						break;
					}
					bool proceed=true;
					// Falls back from the device language to default_lang. If neither has a
					// banner, the event is skipped and a failure is reported.
					if(!eventData.eventConfigData.eventBannerDatas.ContainsKey(lang)){
						if(eventData.eventConfigData.eventBannerDatas.ContainsKey(eventData.eventConfigData.default_lang))
							lang=eventData.eventConfigData.default_lang;
						else{
							proceed=false;
							dispatchFailMsg("Language setting error");
						}
					}
					if(proceed){
						// Strict greater-than keeps the earlier event when priorities are equal;
						// for example, priorities 5 then 2 select the second event.
						if(data==null || data.priority>eventData.priority){
							data=eventData;
							save=eSave;
							bannerLanguage=lang;
							
						}
					}
				}

			}
		}

		if (data != null) {
			// Only the HD image URL is downloaded; the link is passed on together with the
			// texture.
			StartCoroutine(loadTexture(save,data,data.eventConfigData.eventBannerDatas[bannerLanguage].imghd,data.eventConfigData.eventBannerDatas[bannerLanguage].linkurl));
		} else {
			//EventBanner should not be shown
		}
	}

	IEnumerator loadTexture(EventSave eventSave,EventData eventData,string bannerURL,string bannerLinkTo){
		WWW www=new WWW(bannerURL);
		yield return www;
		if(www.error!=null){
			dispatchFailMsg(www.error);
		}else{
			// The view is counted and saved before listeners run, so a failed download never uses
			// up a view.
			if(eventSave!=null){
				eventSave.shownCount++;
				saveEventSaves();
				if(OnEventBannerLoadCompleted!=null)
					OnEventBannerLoadCompleted(www.texture,bannerLinkTo);
			
			}

		}
	}

	void dispatchFailMsg(string error){
		if (OnEventBannerLoadFailed != null) {
			OnEventBannerLoadFailed (error);
		}
	}
	/// <summary>
	/// Builds prefix?method/p1/p2 with values appended as given; for example, method events with
	/// parameters a and 1 gives prefix?events/a/1.
	/// </summary>
	private string getURL(string method,params string[] parameters)
	{
		string finalUrl=apiURLPrefix+"?"+method;
		if (parameters != null) {
			if(parameters.Length>0){
				for(int i=0;i<parameters.Length;i++){
					finalUrl+="/"+parameters[i];
				}
			}
		}
		return finalUrl;
	}
	/// <summary>
	/// Static events outlive the controller, and no code in this class removes their subscribers.
	/// </summary>
	public static event Action<Texture2D,string> OnEventBannerLoadCompleted;
	public static event Action<string> OnEventBannerLoadFailed;

	public static event Action OnLoginCompleted;
	public static event Action OnRegisterCompleted;
	public static event Action OnQueryCompleted;
}
