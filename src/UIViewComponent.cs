/*
 * Shows and hides a piece of UI as MenuController's views change, playing open and close
 * transitions and reporting when they finish. Each component lists the views it belongs to and
 * subscribes to MenuController's view events in Awake. It opens through playOpenTween when one of
 * those views becomes current or is added, and closes through playCloseTween when none remain.
 * Completion is tracked by per-tween flag dictionaries, by UIPlayTween finish delegates, or by an
 * optional disable timeout; each of these paths raises the static OnTransitionFinished_on or _off
 * for every belonging view. Drag cameras under the object are frozen on close and restored after
 * opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs a tween with a flag. When reverse is false, the tween is reset and played forward from its
/// start; otherwise it is played backward from its current position.
/// </summary>
[System.Serializable]
public class TweenPlayer {
    public UITweener tween;
    public bool reverse;
}

public class UIViewComponent : MonoBehaviour {
    /// <summary>
    /// Disable All stores the components it finds here because FindObjectsOfType returns only
    /// active objects. This lets Enable All reach them after they have been deactivated.
    /// </summary>
    public static UIViewComponent[] allComponents;

    [ContextMenu("Enable All")]
    void enableAll() {
        foreach (UIViewComponent vc in allComponents)
            vc.gameObject.SetActive(true);
    }

    [ContextMenu("Disable All")]
    void disableAll() {
        allComponents = FindObjectsOfType(typeof(UIViewComponent)) as UIViewComponent[];
        foreach (UIViewComponent vc in allComponents)
            vc.gameObject.SetActive(false);
    }



    /// <summary>
    /// Each event is raised once for every view in belongsView when an open or close transition
    /// completes.
    /// </summary>
    public static System.Action<UIViewType> OnTransitionFinished_on;
    public static System.Action<UIViewType> OnTransitionFinished_off;

    public List<UIViewType> belongsView;

    public TweenPlayer[] onTweens;
    public TweenPlayer[] offTweens;

    public GameObject[] onObjects;
    public GameObject[] offObjects;

    public UIPlayTween onPlayTween;
    public UIPlayTween offPlayTween;
    /// <summary>
    /// When there is no offPlayTween, this makes closing play onPlayTween in reverse instead.
    /// </summary>
    public bool isOffPlayTweenReverse = false;

    /// <summary>
    /// If this is positive and off tweens exist, closing deactivates the object after this many
    /// seconds through disableObjs, even if tweens are still running. Opening cancels that wait.
    /// </summary>
    public float disableTimeout;

    /// <summary>
    /// Stops Awake and the opened and closed events from playing transitions; the added, removed
    /// and changed events still play them.
    /// </summary>
    public bool doNotCloseOrOpenView = false;

    private List<UIDraggableCamera> dragCameras;
    /// <summary>
    /// Momentum of each drag camera as captured in init, at the same index as in dragCameras.
    /// </summary>
    private List<float> momentumValues;

    //dictionary for checking finish of all tweens
    Dictionary<UITweener, bool> _onTweensOngoingState = new Dictionary<UITweener, bool>();
    /// <summary>
    /// True means a tween was started by the last open or close and has not yet reported finishing.
    /// A transition is complete when every value is false.
    /// </summary>
    Dictionary<UITweener, bool> _offTweensOngoingState = new Dictionary<UITweener, bool>();

    public bool isOn = false;
    /// <summary>
    /// Each delegate is created once and reused, so Remove can find the same instance when the play
    /// direction switches.
    /// </summary>
    EventDelegate openDelegate;
    EventDelegate closeDelegate;
    EventDelegate closeReverseDelegate;



    void Awake() {
        init();

        addListeners();
        bool toStart = false;

        // The component starts on if any of its views is the current one or is reported by
        // ContainsView.
        if (belongsView.Contains(MenuController.GetInstance().currentView))
            toStart = true;

        if (!toStart)
            for (int i = 0; i < belongsView.Count; i++) {
                if (MenuController.GetInstance().ContainsView(belongsView[i])) {
                    toStart = true;
                    break;
                }
            }

        // The close path ends with an explicit deactivation, so a component that starts off is
        // inactive at once regardless of its off tweens.
        if (toStart) {
            isOn = true;

            if (!doNotCloseOrOpenView) playOpenTween();
            gameObject.SetActive(true);
        } else {
            isOn = false;

            if (!doNotCloseOrOpenView) playCloseTween();
            gameObject.SetActive(false);
        }

    }

    void Start() {


    }

    void OnDestroy() {
        removeListeners();
    }

    /// <summary>
    /// Runs once from Awake. Each tween gets a finish callback and a flag entry. A tween may appear
    /// only once per list, because Dictionary.Add throws on a repeated key.
    /// </summary>
    void init() {
        foreach (TweenPlayer t in onTweens) {
            // The tween is copied into a local so each lambda captures its own tween rather than
            // the loop variable.
            TweenPlayer tween = t;
            tween.tween.onFinished.Add(new EventDelegate(() =>
            onTweenFinished(tween.tween)));
            //add to state dict
            _onTweensOngoingState.Add(tween.tween, false);
        }

        foreach (TweenPlayer t in offTweens) {
            TweenPlayer tween = t;
            tween.tween.onFinished.Add(new EventDelegate(() =>
            onTweenFinished(tween.tween)));
            _offTweensOngoingState.Add(tween.tween, false);
        }

        //drag camera
        dragCameras = new List<UIDraggableCamera>();
        foreach (UIDraggableCamera cam in GetComponentsInChildren<UIDraggableCamera>()) {
            dragCameras.Add(cam);
        }

        // Saved momentum is restored when all open tweens finish, or on open when there are none,
        // because closing sets it to zero.
        momentumValues = new List<float>();
        // Momentum is saved here because playCloseTween sets it to zero.
        for (int i = 0; i < dragCameras.Count; i++) {
            momentumValues.Add(dragCameras[i].momentumAmount);
        }
    }

    void addListeners() {
        MenuController.OnViewChanged += onViewChanged;
        MenuController.OnViewAdded += onViewAdded;
        MenuController.OnViewRemoved += onViewRemoved;
        MenuController.OnViewOpened += onViewOpened;
        MenuController.OnViewClosed += onViewClosed;
    }

    void removeListeners() {
        MenuController.OnViewChanged -= onViewChanged;
        MenuController.OnViewAdded -= onViewAdded;
        MenuController.OnViewRemoved -= onViewRemoved;
        MenuController.OnViewOpened -= onViewOpened;
        MenuController.OnViewClosed -= onViewClosed;
    }


    /********************* EVENTS *********************/

    void onViewChanged(UIViewType lastView, UIViewType thisView) {
        // Only a change that moves the current view into or out of this component's views triggers
        // anything. For example, with belongsView {A, B}, a change from A to B does nothing.
        bool isIn = belongsView.Contains(thisView);
        bool isInLastView = belongsView.Contains(lastView);

        if (isIn && !isInLastView) {
            onViewAdded(thisView);
        } else if (!isIn && isInLastView) {
            onViewRemoved(lastView);
        }
    }

    void onViewOpened(UIViewType thisView) {
        // An already-open component ignores further open events, so its tweens are not restarted.
        if (isOn) return;
        if (!belongsView.Contains(thisView)) return;

        if (!doNotCloseOrOpenView) playOpenTween();
    }

    /// <summary>
    /// Unlike onViewOpened, this path ignores doNotCloseOrOpenView.
    /// </summary>
    void onViewAdded(UIViewType thisView) {
        if (isOn) return;

        bool contains = belongsView.Contains(thisView);
        if (contains) {
            playOpenTween();
        }
    }

    public void playOpenTween() {
        // Cancels a timed deactivation left by a previous close, so it cannot hide the view after
        // it has reopened.
        if(disableTimeout > 0) StopCoroutine("disableObjs");

        if (onPlayTween != null) {
            if (openDelegate == null) {
                openDelegate = new EventDelegate(() => {
                    foreach (UIViewType viewType in belongsView)
                        if (OnTransitionFinished_on != null)
                            OnTransitionFinished_on(viewType);

                    // The delegate detaches itself, so it fires only once per open.
                    onPlayTween.onFinished.Remove(openDelegate);
                });
            }
                
            // A reverse-close delegate still attached would report a close when this forward play
            // finishes, so it is detached first.
            onPlayTween.onFinished.Remove(closeReverseDelegate);
            onPlayTween.onFinished.Add(openDelegate);
            onPlayTween.playDirection = AnimationOrTween.Direction.Forward;
            onPlayTween.Play(true);
        }

        gameObject.SetActive(true);
        isOn = true;

        foreach (GameObject obj in onObjects)
            obj.SetActive(true);

        // Off tweens are disabled so they stop driving the same properties while the open tweens
        // run.
        foreach (TweenPlayer t in offTweens) {
            t.tween.enabled = false;
        }

        foreach (TweenPlayer t in onTweens) {
            t.tween.enabled = true;
            if (!t.reverse) {
                t.tween.Play(!t.reverse);
                t.tween.ResetToBeginning();
                t.tween.Play(!t.reverse);
            } else {
                t.tween.Play(!t.reverse);
            }
        }

        //modify dictionary state
        tempKeys.Clear();
        // Keys are copied out first because assigning values while enumerating a Dictionary
        // invalidates the enumerator.
        foreach (KeyValuePair<UITweener, bool> pair in _onTweensOngoingState) {
            tempKeys.Add(pair.Key);
        }
        foreach (UITweener key in tempKeys) {
            _onTweensOngoingState[key] = true;
        }

        //when there's no on tweens, broadcast this event that this view is openned
        if (onPlayTween == null && onTweens.Length == 0) {
            // Nothing will finish to restore the drag cameras that the last close stopped, so
            // they are restored here.
            for (int i = 0; i < dragCameras.Count; i++) {
                dragCameras[i].momentumAmount = momentumValues[i];
                dragCameras[i].enabled = true;
            }

            foreach (UIViewType viewType in this.belongsView)
                if (OnTransitionFinished_on != null)
                    OnTransitionFinished_on(viewType);
        }
    }



    void onViewClosed(UIViewType thisView) {
        // A closed component ignores further close events.
        if (!isOn) return;
        if (!belongsView.Contains(thisView)) return;

        if (!doNotCloseOrOpenView) playCloseTween();
    }

    void onViewRemoved(UIViewType thisView) {
        if (!isOn) return;

        if (!belongsView.Contains(thisView)) return;
        // The component stays open while the current view or any of its other views remains in
        // MenuController. Removing one of two views therefore does not close it.
        if (belongsView.Contains(MenuController.GetInstance().currentView)) return;

        bool notContains = true;
        for (int i = 0; i < belongsView.Count; i++) {
            if (MenuController.GetInstance().ContainsView(belongsView[i])) {
                notContains = false;
                break;
            }
        }

        if (notContains) {
            playCloseTween();
        }
    }

    /// <summary>
    /// Chooses among three close paths: offPlayTween, onPlayTween played in reverse, or off tweens.
    /// When none of these applies, the object is hidden at once and the close is reported.
    /// </summary>
    public void playCloseTween() {
        if (offPlayTween != null) {
            if (closeDelegate == null) {
                closeDelegate = new EventDelegate(() => {
                    foreach (UIViewType viewType in belongsView)
                        if (OnTransitionFinished_off != null)
                            OnTransitionFinished_off(viewType);

                    offPlayTween.onFinished.Remove(closeDelegate);
                });
            }

            offPlayTween.onFinished.Add(closeDelegate);
            offPlayTween.Play(true);
        } else if(isOffPlayTweenReverse && onPlayTween != null){
            if (closeReverseDelegate == null) {
                closeReverseDelegate = new EventDelegate(() => {
                    foreach (UIViewType viewType in belongsView)
                        if (OnTransitionFinished_off != null)
                            OnTransitionFinished_off(viewType);

                    onPlayTween.onFinished.Remove(closeReverseDelegate);
                });
            }

            // The open delegate is detached so the reversed play does not report an open.
            onPlayTween.onFinished.Remove(openDelegate);
            onPlayTween.onFinished.Add(closeReverseDelegate);
            onPlayTween.playDirection = AnimationOrTween.Direction.Reverse;
            onPlayTween.Play(true);
        }

        // isOn is cleared before the off tweens start so onTweenFinished counts their finishes
        // toward the close.
        isOn = false;
        if (offTweens.Length > 0) {
            // On tweens are disabled so they cannot keep animating over the off tweens.
            foreach (TweenPlayer t in onTweens) {
                t.tween.enabled = false;
            }

            foreach (TweenPlayer t in offTweens) {
                t.tween.enabled = true;

                t.tween.enabled = true;
                if (!t.reverse) {
                    t.tween.Play(!t.reverse);
                    t.tween.ResetToBeginning();
                    t.tween.Play(!t.reverse);
                } else {
                    t.tween.Play(!t.reverse);
                }
            }

            //modify state dict
            tempKeys.Clear();
            foreach (KeyValuePair<UITweener, bool> pair in _offTweensOngoingState) {
                tempKeys.Add(pair.Key);
            }
            foreach (UITweener key in tempKeys) {
                _offTweensOngoingState[key] = true;
            }

            // The timer hides the object after disableTimeout seconds whether or not the off
            // tweens have finished; onTweenFinished may also hide it when they all complete.
            if (disableTimeout > 0) 
                StartCoroutine("disableObjs", disableTimeout);

        } else if (offPlayTween == null && (onPlayTween == null || !isOffPlayTweenReverse)) {
            // Reached with no off tweens and no play tween to wait on, so the object is hidden and
            // the close is reported immediately.
            foreach (GameObject obj in offObjects)
                obj.SetActive(false);
            gameObject.SetActive(false);

            foreach (UIViewType viewType in belongsView)
                if (OnTransitionFinished_off != null)
                    OnTransitionFinished_off(viewType);
        }

        //trigger drag camera
        for(int i=0; i<dragCameras.Count; i++) {
            // Every close zeroes momentum and disables the cameras. The values saved in init bring
            // them back after the next open completes.
            dragCameras[i].momentumAmount = 0;
            dragCameras[i].enabled = false;
        }
    }

    /// <summary>
    /// Called from each tween's finish callback. isOn decides whether a finish counts toward the
    /// open or the close, so a tween listed in both lists is tracked by the direction in progress.
    /// For example, with two on tweens, the first to finish clears its flag while the other is
    /// still true, so nothing is raised until the second one finishes.
    /// </summary>
    void onTweenFinished(UITweener tween) {
        //modify state
        if (_onTweensOngoingState.ContainsKey(tween) && isOn) {
            _onTweensOngoingState[tween] = false;

            //check all tweens finished
            bool allFinished = true;
            foreach (KeyValuePair<UITweener, bool> pair in _onTweensOngoingState) {
                if (pair.Value == true) {
                    allFinished = false;
                    break;
                }
            }

            if (allFinished) {
                //trigger drag camera
                for (int i = 0; i < dragCameras.Count; i++) {
                    dragCameras[i].momentumAmount = momentumValues[i];
                    dragCameras[i].enabled = true;
                }

                foreach (UIViewType viewType in this.belongsView)
                    if (OnTransitionFinished_on != null)
                        OnTransitionFinished_on(viewType);
            }
        } else if (!isOn && _offTweensOngoingState.ContainsKey(tween)) {
            // Off tweens are counted only while closed, so a finish that arrives after a reopen
            // does not hide the view.
            _offTweensOngoingState[tween] = false;

            //check all tweens finished
            bool allFinished = true;
            foreach (KeyValuePair<UITweener, bool> pair in _offTweensOngoingState) {
                if (pair.Value == true) {
                    allFinished = false;
                    break;
                }
            }

            if (allFinished) {
                foreach (GameObject obj in offObjects)
                    obj.SetActive(false);
                gameObject.SetActive(false);

                foreach (UIViewType viewType in this.belongsView)
                    if (OnTransitionFinished_off != null)
                        OnTransitionFinished_off(viewType);
            }
        }
    }

    /// <summary>
    /// A scratch list shared by both flag-reset loops, so no new list is allocated on each open or
    /// close.
    /// </summary>
    List<UITweener> tempKeys = new List<UITweener>();

    /// <summary>
    /// Started by name so that StopCoroutine("disableObjs") in playOpenTween can cancel it. After
    /// the wait, it hides the objects and reports the close.
    /// </summary>
    IEnumerator disableObjs(float sec) {
        yield return new WaitForSeconds(sec);

        foreach (GameObject obj in offObjects)
            obj.SetActive(false);
        gameObject.SetActive(false);

        foreach (UIViewType viewType in belongsView)
            if (OnTransitionFinished_off != null)
                OnTransitionFinished_off(viewType);
    }
}
