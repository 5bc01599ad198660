/*
 * Shows and edits the options screen. The volume sliders mirror the PlayerData settings. The
 * logout button is usable only while Facebook reports a login. A label shows the version, read
 * once from native code in Awake. The view refreshes when it is added, or when the login state
 * changes while it is active, and Update re-checks the logout button every frame.
 */
using UnityEngine;

public class OptionsViewController : MonoBehaviour
{
	public UILabel versionLbl;

	public UISlider BGMSlider;

	public UISlider SFXSlider;

	public GameObject logoutBtn;

	string version;

	//for getting version from native
	#region _Native_Hooks
	public static string _Native_Version()
	{
		// Calls the static Java method getVersionCode through AndroidJavaClass and disposes the
		// class handle afterwards.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.test.test.Version"))
		{
			return jc.CallStatic<string>("getVersionCode");
		}
	}
	#endregion
	

	//events
	private void ev_addView(UIViewType type)
	{
		if(type == UIViewType.Option)
		{
			_OnEnable();
		}
	}
	
	private void ev_fb()
	{
		if(gameObject.activeInHierarchy)
		{
			_OnEnable();
		}
	}

	private void Awake()
	{
		MenuController.OnViewAdded += ev_addView;
		FacebookController.OnFacebookLoggedIn += ev_fb;
		FacebookController.OnFacebookLoggedOut += ev_fb;

		
		version = _Native_Version();
	}

	private void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_addView;
		FacebookController.OnFacebookLoggedIn -= ev_fb;
		FacebookController.OnFacebookLoggedOut -= ev_fb;
	}

	public void _OnEnable()
	{
		BGMSlider.value = PlayerData.settingsMusicVolume;
		SFXSlider.value = PlayerData.settingsSoundVolume;
		
		bool canBePressed = FacebookController.Instance.IsLoggedIn();
		logoutBtn.GetComponent<Collider>().enabled = canBePressed;
		logoutBtn.GetComponent<UIButton>().UpdateColor(canBePressed, true);

		versionLbl.text = "v " + version;
	}

	void Update()
	{
		bool canBePressed = FacebookController.Instance.IsLoggedIn();
		logoutBtn.GetComponent<Collider>().enabled = canBePressed;
		logoutBtn.GetComponent<UIButton>().UpdateColor(canBePressed, true);
	}

	public void OnBGMSliderChange()
	{
		// NGUI sets UIProgressBar.current to the slider firing its change callback, so this reads
		// the value just chosen.
		PlayerData.settingsMusicVolume = UIProgressBar.current.value;
	}

	public void OnSFXSliderChange()
	{
		PlayerData.settingsSoundVolume = UIProgressBar.current.value;
	}
}
