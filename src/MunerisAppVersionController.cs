/*
 * Waits for the title screen to load and, if the cargo table from GetCargo has a
 * needCriticalUpdate key, shows an update dialog and then opens the store page. Awake sets the
 * static Instance and subscribes ev_title to TitleController.OnTitleLoaded. OnDestroy removes that
 * subscription. requireNewVersion is set before the dialog appears and is not cleared anywhere
 * here.
 */
using UnityEngine;
using System.Collections;

public class MunerisAppVersionController : MonoBehaviour {
    public static MunerisAppVersionController Instance { get; private set; }

    public bool requireNewVersion;

    void ev_title()
    {
        Hashtable cargo = Muneris.Muneris.GetCargo();
        // Only whether the key is present matters; its value is never read.
        if (cargo.ContainsKey("needCriticalUpdate"))
        {
            OnNewVersionAvailable();
        }
    }

    void Awake()
    {
        Instance = this;

        TitleController.OnTitleLoaded += ev_title;
    }

    void OnDestroy()
    {
        TitleController.OnTitleLoaded -= ev_title;
    }

    public void OnNewVersionAvailable()
    {
        StartCoroutine(newVersionPopup());
    }

    IEnumerator newVersionPopup()
    {
        requireNewVersion = true;

        // The store URL opens only after the dialog coroutine has finished.
        yield return StartCoroutine(MenuController.GetInstance().ShowDialog
            (Localization.instance.Get("update_msg"),
            Localization.instance.Get("update"),
            string.Empty, false));

        Application.OpenURL(Values.StoreURL());
    }
}
