/*
 * Receives ad takeover, app event and text message callbacks and turns them into game state and
 * popups. A loaded takeover sets MunerisController's IsShowingAD flag. Dismiss, failure and
 * request end all clear it, so the flag follows whether a takeover is on screen. Request start and
 * generic app events are ignored, and incoming text messages are shown as a popup.
 */
using UnityEngine;
using System.Collections;
using Muneris;
using Muneris.AppEvent;
using Muneris.Takeover;

public class MunerisCallback : IAppEventCallback, IMunerisCallback, ITextMessageCallback, ITakeoverCallback {
    public void OnTakeoverRequestStart(Muneris.Takeover.TakeoverEvent takeoverEvent) {

    }

    public void OnTakeoverLoaded(Muneris.Takeover.TakeoverEvent takeoverEvent) {
        MunerisController.GetInstance().IsShowingAD = true;
    }

    public void OnTakeoverDismiss(Muneris.Takeover.TakeoverEvent takeoverEvent) {
        MunerisController.GetInstance().IsShowingAD = false;
    }

    public void OnTakeoverFail(Muneris.Takeover.TakeoverEvent takeoverEvent, Muneris.Takeover.TakeoverException munerisException) {
        MunerisController.GetInstance().IsShowingAD = false;

        // Only a failed "offers" takeover tells the player that no offer is available; every
        // failure, this one included, is written to the log.
        if (takeoverEvent.Event == "offers") {
            MenuController.GetInstance().ShowPopUp(Localization.instance.Get("no_offer"), string.Empty);
        }
        LogController.Log("OnTakeoverFail: \n " + munerisException.Message + "\n" + munerisException.Source + "\n" + munerisException.StackTrace);
    }

    public void OnTakeoveRequestEnd(Muneris.Takeover.TakeoverEvent takeoverEvent) {
        MunerisController.GetInstance().IsShowingAD = false;
    }

    public void OnEvent(string eventName, System.Collections.Hashtable args) {

    }

    public void OnTextMessageReceive(Muneris.TextMessage textMessage) {
        MenuController.GetInstance().ShowPopUp(textMessage.GetText("<o>  <o>"), string.Empty);
    }
}
