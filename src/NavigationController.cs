/*
 * Tracks which full-screen UI panel is shown and keeps a stack of ScreenTraceClass entries as back
 * history. LoadScreen retires the current screen, hiding it if it lives in the scene or destroying
 * it if it came from Resources. It then shows the new one, optionally pushes it and hands it its
 * Data. GoToPreviousScreen pops the top entry and reloads the one beneath without pushing, while
 * GoToHomeScreen tears down the current screen and clears the history. Popups from LoadPopup are
 * never tracked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NavigationController {
    /// <summary>
    /// When this empties, GoToPreviousScreen turns the home HUD buttons back on.
    /// </summary>
    public Stack<ScreenTraceClass> ScreenTraceStack = new Stack<ScreenTraceClass>();
    private GameObject CurrentScreenObject;

    public string CharacterInfoCode;
    public string CharacterInfoDrivenType;
    private ScreenTraceClass CurrentScreenInfo;
    private ScreenTraceClass PreviousScreenInfo;
    private Transform parentTransform;

    /// <summary>
    /// Resolved lazily and cached. Unity's null check makes it re-resolve from the main canvas once
    /// the cached transform is destroyed.
    /// </summary>
    public Transform ParentTransform {
        get {
            if (parentTransform == null) {
                parentTransform = MainCanvas.MainCanvasInstance.transform;
            }

            return parentTransform;
        }
    }

    public string GetCurrentScreenName() {
        if (CurrentScreenInfo != null) {
            return CurrentScreenInfo.Path;
        }

        return string.Empty;
    }

    /// <summary>
    /// isFirst controls sibling placement for Resources screens, and allowPush is false when
    /// revisiting an entry already on the stack. A null newScreenInfo only tears down the current
    /// screen and returns null.
    /// </summary>
    public GameObject LoadScreen(ScreenTraceClass newScreenInfo, bool isFirst, bool allowPush = true) {
        // Must run first, because the checks below compare the outgoing screen, now
        // PreviousScreenInfo, with the incoming one.
        changeScreenState(newScreenInfo);

        if (PreviousScreenInfo != null) {
            // Loading the same path twice in a row pops the older entry, so the push below
            // replaces it instead of stacking a duplicate.
            if (CurrentScreenInfo != null && !string.IsNullOrEmpty(CurrentScreenInfo.Path) &&
                !string.IsNullOrEmpty(PreviousScreenInfo.Path) && PreviousScreenInfo.Path == CurrentScreenInfo.Path &&
                ScreenTraceStack.Count > 0) {
                ScreenTraceStack.Pop();
            }
        }

        // How the outgoing screen is retired depends on where it came from; with no previous info,
        // it is destroyed.
        if (PreviousScreenInfo != null && !PreviousScreenInfo.IsLoadFromResources) {
            if (CurrentScreenObject != null)
                CurrentScreenObject.SetActive(false);
        } else {
            DestroyScreen(ref CurrentScreenObject);
        }

        CurrentScreenObject = null;

        if (CurrentScreenInfo != null) {
            if (CurrentScreenInfo.IsLoadFromResources) {
                loadScreenFromResources(isFirst, ref CurrentScreenObject);
            } else {
                // Scene-resident screens are looked up by path relative to the canvas and reused.
                CurrentScreenObject = UIManager.Instance.CanvasInstance.transform.Find(CurrentScreenInfo.Path)
                    .gameObject;
                CurrentScreenObject.SetActive(true);
            }

            if (allowPush) {
                // Whenever a screen is pushed, the home HUD buttons are switched off.
                if (ScreenTraceStack.Count >= 0) {
                    if (UIManager.Instance.HudControllerInstance != null)
                        UIManager.Instance.HudControllerInstance.SetHomeScreenHudButtons(false);
                }

                ScreenTraceStack.Push(CurrentScreenInfo);
            }

            // Screens with a UIBase receive the entry's Data after activation.
            var arData = CurrentScreenObject.GetComponent<UIBase>();
            if (arData != null) {
                arData.SetData(CurrentScreenInfo.Data);
            }
        }

        return CurrentScreenObject;
    }

    /// <summary>
    /// Pop removes the top entry, and the outgoing screen gets BackButtonPress before it is
    /// replaced. The new top is loaded with allowPush false, so it stays on the stack once, and is
    /// then reinitialised through InitClass.
    /// </summary>
    public GameObject GoToPreviousScreen(int previousScreenNo = 1) {
        if (ScreenTraceStack.Count > 0) {
            ScreenTraceStack.Pop();
        }

        if (CurrentScreenObject != null) {
            var tempScreen = CurrentScreenObject.GetComponent<UIBase>();
            if (tempScreen != null) {
                tempScreen.BackButtonPress();
            }
        }

        if (ScreenTraceStack.Count > 0) {
            var tempscreen = LoadScreen(ScreenTraceStack.Peek(), true, false);

            var uIBase = tempscreen.GetComponent<UIBase>();
            if (uIBase != null) {
                uIBase.InitClass();
            }

            return tempscreen;
        } else {
            if (UIManager.Instance != null) {
                if (UIManager.Instance.HudControllerInstance != null)
                    UIManager.Instance.HudControllerInstance.SetHomeScreenHudButtons(true);
            }

            // With no history left, the home buttons return and the current screen is only torn
            // down.
            return LoadScreen(null, true, false);
        }
    }

    private void changeScreenState(ScreenTraceClass newScreenInfo) {
        PreviousScreenInfo = CurrentScreenInfo;
        CurrentScreenInfo = newScreenInfo;
    }

    private void loadScreenFromResources(bool isFirst, ref GameObject screenObj) {
        var path = "Prefabs/UI/" + CurrentScreenInfo.Path;
        screenObj = (GameObject) UnityEngine.Object.Instantiate(Resources.Load(path));

        screenObj.transform.SetParent(ParentTransform, false);
        // Strips Unity's "(Clone)" suffix so that name checks, such as the one in DestroyScreen,
        // match the prefab name.
        screenObj.name = screenObj.name.Split(new[] {"(Clone)"}, StringSplitOptions.None)[0];

        if (isFirst) {
            // Places the new screen just under the parent's last child, keeping that child on top.
            // With four children, the new one moves from index 3 to 2 and the previous top returns
            // to index 3; fewer than two children clamps the index to 0.
            var tempCount = ParentTransform.childCount - 2;

            if (tempCount < 0) {
                tempCount = 0;
            }

            screenObj.transform.SetSiblingIndex(tempCount);
        } else {
            screenObj.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Instantiates a prefab under Prefabs/UI on top of everything, without touching the stack or
    /// the current screen.
    /// </summary>
    public GameObject LoadPopup(string path) {
        var parentTranform = ParentTransform;

        GameObject screenObj;
        var path2 = "Prefabs/UI/" + path;
        screenObj = (GameObject) UnityEngine.Object.Instantiate(Resources.Load(path2));
        if (screenObj != null) {
            screenObj.transform.SetParent(parentTranform, false);
            screenObj.name = screenObj.name.Split(new[] {"(Clone)"}, StringSplitOptions.None)[0];

            screenObj.transform.SetAsLastSibling();
            return screenObj;
        }

        return null;
    }

    public void GoToHomeScreen() {
        if (CurrentScreenObject != null) {
            // As in LoadScreen: a scene-resident screen is only hidden, so it can be loaded again.
            if (CurrentScreenInfo != null && !CurrentScreenInfo.IsLoadFromResources)
                CurrentScreenObject.SetActive(false);
            else
                DestroyScreen(ref CurrentScreenObject);
            CurrentScreenObject = null;
        }

        if (UIManager.Instance.HudControllerInstance != null) {
            // Destroys every sibling of the HUD under its parent while keeping the HUD itself.
            foreach (Transform child in UIManager.Instance.HudControllerInstance.transform.parent) {
                if (child != UIManager.Instance.HudControllerInstance.transform) {
                    UnityEngine.Object.Destroy(child.gameObject);
                }
            }
        }

        ScreenTraceStack.Clear();

        if (UIManager.Instance.HudControllerInstance != null)
            UIManager.Instance.HudControllerInstance.SetHomeScreenHudButtons(true);
    }

    public void EnableCurrentScreen(bool isEnable) {
        if (CurrentScreenObject != null) {
            CurrentScreenObject.SetActive(isEnable);
        }
    }


    /// <summary>
    /// Swaps in a screen object without changing the stack or the screen info; the old object is
    /// destroyed even if it lives in the scene.
    /// </summary>
    public void ChangeCurrentScreenObject(GameObject newScreen) {
        DestroyScreen(ref CurrentScreenObject);
        CurrentScreenObject = newScreen;
    }

    private void DestroyScreen(ref GameObject screen) {
        if (screen != null) {
            
            // Leaving this panel also removes a named looping audio object and at most one PVP
            // object next to the HUD, checking the opponent-select one first.
            if (screen.name == "LiveEventsPanel")
            {
                if (GameObject.Find("Audio: pvp_search_loop") != null)
                    GameObject.Destroy(GameObject.Find("Audio: pvp_search_loop"));
                
                if (UIManager.Instance.HudControllerInstance.transform.transform.parent.transform.Find("PVPOpponentSelect(Clone)") != null)
                    GameObject.Destroy(UIManager.Instance.HudControllerInstance.transform.transform.parent.transform.Find("PVPOpponentSelect(Clone)").gameObject);
                else if (UIManager.Instance.HudControllerInstance.transform.transform.parent.transform.Find("PVPSearching(Clone)") != null)
                    GameObject.Destroy(UIManager.Instance.HudControllerInstance.transform.transform.parent.transform.Find("PVPSearching(Clone)").gameObject);
                
            }

            UnityEngine.Object.Destroy(screen);
        }

        screen = null;
        // Runs on every call, even when there was no screen to destroy, to release assets a
        // destroyed screen held.
        Resources.UnloadUnusedAssets();
    }
}

/// <summary>
/// One history entry. Path is either a Resources path under Prefabs/UI or the canvas-relative path
/// of a scene screen, as chosen by IsLoadFromResources, and Data is passed to the screen's UIBase.
/// </summary>
public class ScreenTraceClass {
    public bool IsLoadFromResources;
    public string Path;
    public object Data;
    public string ScreenName = String.Empty;
}
