/*
 * Loading-scene step that caps the frame rate at 30 and starts loading the "Main Menu" scene
 * asynchronously. It also marks the shared manager objects, found by name, as DontDestroyOnLoad so
 * they survive the scene switch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Loading : MonoBehaviour {

	private AsyncOperation async; // 读取进度的变量
	
	void Start() {

		Application.targetFrameRate = 30;

		StartCoroutine(loadScene());

		// These lookups run in the same frame the load starts, while the current scene's objects
		// still exist.
		GameObject audioManager = GameObject.Find ("AudioManager");
		DontDestroyOnLoad (audioManager);
		GameObject leanLocalization = GameObject.Find ("LeanLocalization");
		DontDestroyOnLoad (leanLocalization);
		GameObject leanLocalizationLoaders = GameObject.Find ("LeanLocalizationLoaders");
		DontDestroyOnLoad (leanLocalizationLoaders);
		GameObject storeManager = GameObject.Find ("StoreManager");
		DontDestroyOnLoad (storeManager);
		GameObject adsManager = GameObject.Find ("AdsManager");
		DontDestroyOnLoad (adsManager);
	}

	IEnumerator loadScene() {
		
		async = SceneManager.LoadSceneAsync("Main Menu");//异步读取场景。
		yield return async;
	}
}
