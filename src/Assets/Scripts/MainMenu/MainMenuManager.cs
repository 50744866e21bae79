/*
 * Runs a level-select menu that scrolls sideways. Levels are spawned in a row `levelInterval`
 * apart. Each frame the camera's X position is rounded to a level index, and that index picks the
 * music, background colour, title, progress texts and which buttons are shown. A finger drag moves
 * this object, which also carries `MenuCameraMove`; releasing the finger passes a velocity to that
 * component, and the arrow buttons ask it to move to a level's position. Starting a level saves
 * the choice to `GamePlayerProfile`, spends one crystal, spawns the fade canvas and freezes
 * `Update`.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MainMenuManager : MonoBehaviour {

	/// <summary>
	/// World units between neighbouring levels along X. The index is `round(x / 35)`, so x = 50
	/// gives 1.43, which is level 1, and x = 53 gives level 2.
	/// </summary>
	public static float levelInterval = 35f;
	public static float minLevelScale = 0.3f;
	/// <summary>
	/// World units moved per screen pixel of drag, with the direction flipped: dragging 100 px left
	/// moves +5 units.
	/// </summary>
	public static float screenDrag = 0.05f;

	public List<GameObject> Levels;
	public Text TextTitle;
	public Text TextLevelPercent;
	public Text TextDiamondCount;
	public Text TextCrownCount;
	public Text TextCoinCount;
	public Text TextCrystalCount;
	public Button ButtonGo;
	public Button ButtonLeft;
	public Button ButtonRight;
	public ViewCommon ViewSettings;
	public ViewCommon ViewCoinShop;
	public ViewCommon ViewCrystalShop;
	public Button ButtonGetCrystal;
	public GameObject CanvasFadeEffect;

	private int currentLevelIndex;

	/// <summary>
	/// Set in `SetupLevels`; with four levels, min is 0 and max is 105.
	/// </summary>
	public static float minLevelPositionX;
	public static float maxLevelPositionX;

	private static MainMenuManager instance;

	private bool isFingerMove = false;
	private float fingerDownPositionX;
	private Vector3 cameraOriginalPos;
	private MenuCameraMove menuCamera;

	/// <summary>
	/// Static, so the profile load and first-open handling run once per process, not on each reload
	/// of the menu scene.
	/// </summary>
	private static bool isStartUp = true;

	private List<GameObject> levelInstances;
	private List<LevelProfile> levelProfiles;

	private int levelCount;

	private bool IsPlayingSceneFade;

	// Use this for initialization
	void Awake () {

		if (isStartUp) {
			GamePlayerProfile.Load ();
			AudioManager.MuteMusic (!GamePlayerProfile.MusicOn);
			// Copies the previous first-open flag before clearing and saving it, so the help tip
			// shows only on the very first launch.
			GamePlayerProfile.ShowHelpTip = GamePlayerProfile.IsFirstOpen;
			GamePlayerProfile.IsFirstOpen = false;
			GamePlayerProfile.Save ();

			isStartUp = false;
		}

		instance = this;
	}

	void Start () {
		Time.timeScale = 1f;
		// With one touch allowed, `Fingers[0]` is read as the dragging finger in `Update` and
		// `OnFingerUp`.
		Input.multiTouchEnabled = false;
		isFingerMove = false;
		IsPlayingSceneFade = false;

		Lean.Localization.LeanLocalization.CurrentLanguage = GamePlayerProfile.UILanguage.ToString ();
		
		// Taken from this same object, so moving `this.transform` moves the camera that `Update`
		// reads.
		menuCamera = GetComponent<MenuCameraMove> ();

		SetupLevels ();

		ViewCoinShop.gameObject.SetActive (false);
		ViewCrystalShop.gameObject.SetActive (false);
		ViewSettings.gameObject.SetActive (false);

		GameObject addCrystal = GameObject.Find ("AddCrystal");
		DontDestroyOnLoad (addCrystal);
	}
	
	// Update is called once per frame
	void Update () {
		if (IsPlayingSceneFade) {
			return;
		}

		if (isFingerMove) {
			float speedMultiple = screenDrag;
			// The drag is applied only while the camera is within 0.3 interval (10.5 units) past
			// either end. Once it goes beyond, this touch stops moving it.
			if (menuCamera.transform.position.x > (minLevelPositionX - (levelInterval * 0.3f))) {
				if (menuCamera.transform.position.x < (maxLevelPositionX + (levelInterval * 0.3f))) {
					// The offset is measured from the touch-down point and added to the stored
					// start position, so the position is recomputed each frame, not accumulated.
					float movedX = Lean.Touch.LeanTouch.Fingers [0].ScreenPosition.x - fingerDownPositionX;
					movedX = -movedX * speedMultiple;
					Vector3 actPos = this.transform.position;
					actPos.x = cameraOriginalPos.x + movedX;
					this.transform.position = actPos;
				}
			}
		}

		int lastLevelindex = currentLevelIndex;
		float posX = menuCamera.transform.position.x;
		// The index is clamped to the spawned range. Music is swapped only when the index actually
		// changes.
		currentLevelIndex=Mathf.RoundToInt (posX/ levelInterval);
		if (currentLevelIndex < 0) {
			currentLevelIndex = 0;
		} else if (currentLevelIndex > (levelCount - 1)) {
			currentLevelIndex = levelCount - 1;
		}
		if (currentLevelIndex != lastLevelindex) {
			AudioManager.StopLevelMusic (levelProfiles [lastLevelindex].LevelName);
			AudioManager.PlayLevelMusic (levelProfiles [currentLevelIndex].LevelName);
		}

		Camera.main.backgroundColor=levelProfiles[currentLevelIndex].BackGround;
		TextTitle.text = Lean.Localization.LeanLocalization.GetTranslationText(levelProfiles[currentLevelIndex].Title);
		TextLevelPercent.text = levelProfiles [currentLevelIndex].Percent;
		// Unknown levels hide both buttons. With no crystals, the get-crystal button replaces Go.
		if (levelProfiles [currentLevelIndex].IsUnknown) {
			ButtonGetCrystal.gameObject.SetActive (false);
			ButtonGo.gameObject.SetActive (false);
		} else if (GamePlayerProfile.CrystalCount <= 0) {
			ButtonGetCrystal.gameObject.SetActive (true);
			ButtonGo.gameObject.SetActive (false);
		} else {
			ButtonGetCrystal.gameObject.SetActive (false);
			ButtonGo.gameObject.SetActive (true);
		}

		if (currentLevelIndex == 0) {
			ButtonLeft.gameObject.SetActive (false);
		} else {
			ButtonLeft.gameObject.SetActive (true);
		}

		if (currentLevelIndex == (levelCount - 1)) {
			ButtonRight.gameObject.SetActive (false);
		} else {
			ButtonRight.gameObject.SetActive (true);
		}

		// Runs last, so its percent text replaces the profile's `Percent` set above.
		SetupUIContent ();
	}

	public static MainMenuManager Instance{
		get{ return instance; }
	}

	public void OnStart(){
		AudioManager.PlayAudioButtonClick ();
		GamePlayerProfile.CurrentLevelIndex = currentLevelIndex;
		GamePlayerProfile.CurrentLevelName = levelProfiles [currentLevelIndex].LevelName;
		GamePlayerProfile.CurrentLevelTitle = Lean.Localization.LeanLocalization.GetTranslationText (levelProfiles [currentLevelIndex].Title);
		GamePlayerProfile.CurrentLevelColor = levelProfiles [currentLevelIndex].BackGround;

		// Update stops once the fade flag is set, so the index and the crystal count are not
		// touched again on this screen.
		GamePlayerProfile.CrystalCount--;

		IsPlayingSceneFade = true;
		var canvasFade=Instantiate (CanvasFadeEffect);
		canvasFade.GetComponent<FadeEffect> ().SceneName = levelProfiles [currentLevelIndex].LevelName;
		canvasFade.GetComponent<FadeEffect> ().FadeColor=GamePlayerProfile.CurrentLevelColor;
	}

	public void OnLeft(){
		AudioManager.PlayAudioButtonClick ();
		ChangeCurrentLevel (currentLevelIndex - 1);
	}

	public void OnRight(){
		AudioManager.PlayAudioButtonClick ();
		ChangeCurrentLevel (currentLevelIndex + 1);
	}

	public void OnOpenViewSettings(){
		AudioManager.PlayAudioButtonClick ();
		ViewSettings.Open ();
	}

	public void OnOpenViewCoinShop(){
		AudioManager.PlayAudioButtonClick ();
		ViewCoinShop.Open ();
	}

	public void OnOpenViewCrystalShop(){
		AudioManager.PlayAudioButtonClick ();
		ViewCrystalShop.Open ();
	}

	//UI Control

	private void SetupUIContent(){

		// The last level always reads as not begun with 0 collected, and the per-level arrays are
		// indexed only for earlier levels.
		if (currentLevelIndex >= (levelCount - 1)) {
			TextLevelPercent.text = Lean.Localization.LeanLocalization.GetTranslationText ("MainMenu_NotBeginning");
			TextDiamondCount.text = string.Format ("0/{0:D}", GamePlayerProfile.DiamondTotalCount);
			TextCrownCount.text = string.Format ("0/{0:D}", GamePlayerProfile.CrownTotalCount);

		} else {
			if (GamePlayerProfile.LevelProgress [currentLevelIndex] <= 0) {
				TextLevelPercent.text = Lean.Localization.LeanLocalization.GetTranslationText ("MainMenu_NotBeginning");
			} else {
				TextLevelPercent.text = string.Format ("{0:D}%", GamePlayerProfile.LevelProgress [currentLevelIndex]);
			}

			TextDiamondCount.text = string.Format ("{0:D}/{1:D}", GamePlayerProfile.LevelDiamondCollectCount [currentLevelIndex], GamePlayerProfile.DiamondTotalCount);
			TextCrownCount.text = string.Format ("{0:D}/{1:D}", GamePlayerProfile.LevelCrownCollectCount [currentLevelIndex], GamePlayerProfile.CrownTotalCount);
		}
	}

	private void ChangeCurrentLevel(int index){
		// Out-of-range requests are ignored, so Left on the first level and Right on the last do
		// nothing.
		if ((index < 0) || (index > (levelCount - 1))) {
			return;
		}

		currentLevelIndex = index;
		menuCamera.MoveToPosition (new Vector3(this.currentLevelIndex * levelInterval, 0f, 0f));
	}

	private void SetupLevels(){
		minLevelPositionX = 0f;
		// With no levels this gives -35 and `levelCount` is 0.
		maxLevelPositionX = levelInterval * (Levels.Count - 1);
		currentLevelIndex = 0;

		levelProfiles = new List<LevelProfile> ();

		Vector3 pos = Vector3.zero;
		levelCount = Levels.Count;
		for (int i = 0; i < levelCount; i++) {
			pos.x = levelInterval * i;
			GameObject go=Instantiate (Levels [i], pos, Quaternion.identity);
			levelProfiles.Add (go.GetComponent<LevelProfile> ());
		}

		Vector3 tempPos = menuCamera.transform.position;
		// Shifts the camera by the saved index so the menu reopens on the last chosen level.
		// `ChangeCurrentLevel` then sets the index and requests a move to exactly index ×
		// interval.
		tempPos.x += GamePlayerProfile.CurrentLevelIndex * levelInterval;
		menuCamera.transform.position = tempPos;
		ChangeCurrentLevel (GamePlayerProfile.CurrentLevelIndex);

		// Starts the initial track; later switches come from the change check in `Update`.
		AudioManager.PlayLevelMusic (levelProfiles [currentLevelIndex].LevelName);
	}

	//Touch Input
	void OnEnable()
	{
		// Hook into the OnFingerDown event
		Lean.Touch.LeanTouch.OnFingerDown += OnFingerDown;
		Lean.Touch.LeanTouch.OnFingerUp += OnFingerUp;
	}

	void OnDisable()
	{
		// Unhook into the OnFingerDown event
		Lean.Touch.LeanTouch.OnFingerDown -= OnFingerDown;
		Lean.Touch.LeanTouch.OnFingerUp -= OnFingerUp;
	}

	private void OnFingerDown(Lean.Touch.LeanFinger finger)
	{
		// Touches that begin on UI do not start a drag, so button presses don't scroll.
		if (Lean.Touch.LeanTouch.PointOverGui(finger.ScreenPosition)) {
			return;
		}

		isFingerMove = true;
		fingerDownPositionX = finger.ScreenPosition.x;
		// The start position is stored so `Update` can place the camera at start plus scaled
		// finger offset.
		cameraOriginalPos = this.transform.position;

		menuCamera.ResetSlide ();
	}

	private void OnFingerUp(Lean.Touch.LeanFinger finger){
		if (!isFingerMove) {
			return;
		}
		isFingerMove = false;
		// Skips a zero-age release, which would divide by zero in the speed below.
		if (finger.Age < 0.000001f) {
			return;
		}

		float movedX = Lean.Touch.LeanTouch.Fingers [0].ScreenPosition.x - fingerDownPositionX;
		// Pixels moved times `-screenDrag`, divided by seconds held. For example, 200 px right
		// over 0.5 s gives -20 units per second for the slide.
		float speed = (movedX * -screenDrag) / finger.Age;

		menuCamera.StartSlide (new Vector3 (speed, 0f, 0f));
	}
}
