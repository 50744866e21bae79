/*
 * Shrinks a menu item as it moves away horizontally from the main camera. The scale is uniform: 1
 * at the camera's x, falling linearly to MainMenuManager.minLevelScale at one levelInterval away.
 * Beyond that distance the last scale is kept.
 */
using UnityEngine;

public class LevelProfile : MonoBehaviour {

	public Color BackGround;
	public string Title;
	public string Percent;
	public string LevelName;
	public bool IsUnknown;

	private Camera mainCamera;
	// Use this for initialization
	void Start () {
		mainCamera = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {

		float currentPosX = Mathf.Abs (mainCamera.transform.position.x - this.transform.position.x);
		if (currentPosX > MainMenuManager.levelInterval) {
			return;
		}

		// Example: with minLevelScale 0.5 and levelInterval 10, a distance of 5 gives (0.5 - 1) *
		// 5 / 10 + 1 = 0.75.
		float actScale = (MainMenuManager.minLevelScale - 1f) * currentPosX / MainMenuManager.levelInterval + 1f;
		Vector3 tempScale = this.transform.localScale;
		tempScale.x = tempScale.y = tempScale.z = actScale;
		this.transform.localScale = tempScale;
	}
}
