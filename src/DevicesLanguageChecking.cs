/*
 * Chooses the Localization's current language on Awake. In debug mode it takes debugLanguage as
 * is. Otherwise updateLanguage maps Application.systemLanguage to a language name and keeps it
 * only if localization.languages has an entry of that exact name, falling back to English. Chinese
 * devices also query an Android Java class, so zh_CN locales get Sim_Chinese.
 */
using UnityEngine;

public class DevicesLanguageChecking : MonoBehaviour
{
    public Localization localization;
    /// <summary>
    /// 디버그용
    /// </summary>
    public bool _isDebug = false;
    public string debugLanguage;

    public static string _Native_getDeviceLanguage()
    {
        // you must create an AndroidJavaClass before you can retrieve a static field.
        //
        using( AndroidJavaClass jc = new AndroidJavaClass( "com.test.test.DeviceLanguage" ) )
        {

            // Calls the Java class's static getDefaultLanguage; AndroidJavaClass needs the Android
            // runtime, so this path only works on Android.
            return jc.CallStatic<string>("getDefaultLanguage");

        }
    }

    // Use this for initialization
    void Awake()
    {
        if (_isDebug)
            localization.currentLanguage = debugLanguage;
        else
            updateLanguage();

    }

    string getDeviceLanguage()
    {
        string language = string.Empty;

        switch(Application.systemLanguage)
        {
            case SystemLanguage.English:
                language = "English";
                break;
            case SystemLanguage.German:
                language = "German";
                break;
            case SystemLanguage.French:
                language = "French";
                break;
            case SystemLanguage.Spanish:
                language = "Spanish";
                break;
            case SystemLanguage.Italian:
                language = "Italian";
                break;
            case SystemLanguage.Portuguese:
                language = "Portuguese";
                break;
            case SystemLanguage.Japanese:
                language = "Japanese";
                break;
            case SystemLanguage.Korean:
                language = "Korean";
                break;
            case SystemLanguage.Chinese:
                language = "Chinese";

                string deviceLanguage = _Native_getDeviceLanguage();

                // Plain Chinese stays "Chinese" unless the native locale starts with "zh_CN":
                // "zh_CN" gives Sim_Chinese and "zh_TW" keeps Chinese.
                if (deviceLanguage.StartsWith("zh_CN"))
                {
                    language = "Sim_Chinese";
                }
                break;
            default:
                // Any system language not listed above resolves to English.
                language = "English";
                break;
        }

        return language;
    }

    public bool canLocalization(string language)
    {
        for(int i = 0; i < localization.languages.Length; i++)
        {
            // Exact, case-sensitive match against each entry's name; an empty languages array
            // always yields false.
            if(language == localization.languages[i].name)
                return true;
        }

        return false;
    }


    public void updateLanguage()
    {
        string deviceLanguage = "English";
        // The name is resolved twice, so on Chinese devices the native call also runs twice.
        if (canLocalization(getDeviceLanguage()))
            deviceLanguage = getDeviceLanguage();
        else
            deviceLanguage = "English";
        localization.currentLanguage = deviceLanguage;
    }

    public void updateLanguage(string language)
    {
        // Unlike the parameterless overload, this sets the language without checking
        // canLocalization.
        localization.currentLanguage = language;
    }
}
