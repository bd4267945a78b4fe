/*
 * Boots the app once per process: static flags keep the first Main alive across scene loads and
 * stop later copies from repeating startup. Startup is a chain of callbacks: item configs load,
 * then play services initialize, then user data loads, then MainScene is loaded asynchronously or,
 * if already active, SceneController.Init runs directly. The progress panel is updated only while
 * outside MainScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
	public static Main instance;
	public ProgressPanelCtrl ProgressPanel;
	static bool created = false;
	static bool appLoaded = false;
	bool loadFirstTime;

	void Awake()
	{
		loadFirstTime = !created;
		// The flags are static and survive scene loads, so a Main in a later scene keeps the first
		// one as instance and skips the startup chain.
		if (!created)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			created = true;
		}

		if(!appLoaded)
		{
			SetProgress(0.1f);

			new Items();
            new LocalStore();
            _InitializeFirebase();

            Application.targetFrameRate = 60;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			Items.instance.LoadConfigs(() =>
			{
				Debug.Log("Items loaded");
				SetProgress(0.3f);

                PlayServicesController.instance.Init((success) =>
                {
                    LocalStore.instance.LoadUserData(null, () =>
                    {
                        if (SceneManager.GetActiveScene().name != "MainScene")
                        {
                            instance.StartCoroutine(_LoadMainScene());
                        }
                        else
                        {
                            OnLoadedMainScene();
                        }
                    });
                });
            });
			// Set right after the chain starts, before any callback finishes, so another Awake
			// during loading does not start it again.
			appLoaded = true;
		}
	}

    void Start()
    {
    }

    void SetProgress(float progress)
    {
        if (SceneManager.GetActiveScene().name != "MainScene")
        {
            ProgressPanel.SetProgress(progress);
        }
    }

    void CheckNetworkStatus()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        // Android only: on lost connectivity, stops the repeated invoke of this check, shows one
        // native popup, and restarts without a reset when the popup closes.
        if (Application.internetReachability == NetworkReachability.NotReachable && !nativeMessageWindowShow)
        {
            instance.CancelInvoke("CheckNetworkStatus");
            nativeMessageWindowShow = true;
            AndroidMessage.onMessagePopupComplete += OnMessagePopupComplete;
            new NativeMessage("Connection error", "Unable to connect with the server. Check your internet connection and try again.", "TRY AGAIN");
        }
    }

    void OnMessagePopupComplete(MessageState state)
    {
        nativeMessageWindowShow = false;
        AndroidMessage.onMessagePopupComplete -= OnMessagePopupComplete;
        Restart(false);
    }

    void _InitializeFirebase()
    {
        new RemoteConfig(() =>
        {
        });
    }

    IEnumerator _LoadMainScene()
    {
        yield return new WaitForSeconds(0.2f);
        _asyncLoad = SceneManager.LoadSceneAsync("MainScene");
        // With activation disallowed, Unity holds the load at 0.9 progress, so the loop below
        // waits for that point before letting the scene switch.
        _asyncLoad.allowSceneActivation = false;
        // Random values only advance the bar within fixed bands between stages.
        SetProgress(UnityEngine.Random.Range(0.4f, 0.6f));

        yield return new WaitForSeconds(0.2f);

        while (_asyncLoad.progress < 0.9f)
        {
            yield return null;
        }

        SetProgress(UnityEngine.Random.Range(0.6f, 0.7f));

        yield return new WaitForSeconds(0.2f);

        SetProgress(UnityEngine.Random.Range(0.7f, 0.9f));

        _asyncLoad.allowSceneActivation = true;

        _asyncLoad.completed += (AsyncOperation operation) =>
        {
            OnLoadedMainScene();
        };
    }

    void OnLoadedMainScene()
    {
        instance.StartCoroutine(_OnLoadedMainScene());
    }

    IEnumerator _OnLoadedMainScene()
    {
        // Waits until the end of the frame before initializing the newly loaded scene's
        // controller.
        yield return new WaitForEndOfFrame();
        SceneController.instance.Init();
    }

    public void Restart(bool reset)
    {
        if(reset)
        {
            // A true argument wipes the local store before returning to the main menu.
            LocalStore.instance.ResetLocalStore();
        }

        WindowController.instance.CloseAllWindows();
        UIController.instance.ShowMainMenuWindow();
    }
    // If there's no connection when login, show native windows.
    static bool nativeMessageWindowShow = false;
    AsyncOperation _asyncLoad;
}
