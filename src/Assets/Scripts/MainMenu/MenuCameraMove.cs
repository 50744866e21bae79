/*
 * Moves the menu camera along x in two modes that never run together, since each entry point
 * clears the other flag. After StartSlide it coasts with a speed that shrinks by slideDrag every
 * frame. Once that speed falls below minSlideSpeed, or the camera passes either end of the
 * MainMenuManager range, the slide ends in MoveToPosition toward the nearest level slot.
 * MoveToPosition eases x with SmoothDamp and snaps onto the target within 0.01. ResetSlide stops
 * both modes.
 */
using UnityEngine;

public class MenuCameraMove : MonoBehaviour {

	public float smoothTime = 0.3f;
	public float slideDrag = 3f;
	public float minSlideSpeed = 2f;

	private Vector3 targetPosition;
	private Vector3 velocity = Vector3.zero;
	private Vector3 slideSpeed;
	private bool isMoving = false;
	private bool isSliding = false;

	// Update is called once per frame
	void Update () {
		if (isSliding) {
			this.transform.position = this.transform.position + slideSpeed * Time.deltaTime;
			// With slideDrag 3 and deltaTime 0.02, 0.94 of the speed is kept each frame; Clamp01
			// makes a frame longer than 1/slideDrag stop the slide rather than reverse it.
			slideSpeed = slideSpeed * Mathf.Clamp01 (1f - slideDrag * Time.deltaTime);

			float posX = this.transform.position.x;
			// Only the x speed is tested; leaving either end also ends the slide, and the clamped
			// target pulls the camera back inside.
			if (Mathf.Abs (slideSpeed.x) < minSlideSpeed || posX < MainMenuManager.minLevelPositionX || posX > MainMenuManager.maxLevelPositionX) {
				isSliding = false;
				MoveToPosition (new Vector3 (NearestLevelPositionX (posX), 0f, 0f));
			}
		} else if (isMoving) {
			this.transform.position = Vector3.SmoothDamp (this.transform.position, targetPosition, ref velocity, smoothTime);
			if (Mathf.Abs (this.transform.position.x - targetPosition.x) < 0.01f) {
				this.transform.position = targetPosition;
				isMoving = false;
			}
		}
	}

	//移到關卡位置(只取x)
	public void MoveToPosition(Vector3 position){
		isSliding = false;
		isMoving = true;
		// Clearing velocity keeps SmoothDamp from carrying momentum over from an earlier move.
		velocity = Vector3.zero;
		// y and z stay where the camera is; only x comes from the argument.
		targetPosition = this.transform.position;
		targetPosition.x = position.x;
	}

	//手指按下: 停止移動
	public void ResetSlide(){
		isSliding = false;
		isMoving = false;
		slideSpeed = Vector3.zero;
	}

	//手指放開: 以speed滑動, 減速後停到最近的關卡
	public void StartSlide(Vector3 speed){
		isMoving = false;
		isSliding = true;
		slideSpeed = speed;
	}

	private float NearestLevelPositionX(float posX){
		// Example: with levelInterval 10, posX 23.7 gives index 2 and x 20, which is then clamped
		// into the min/max range.
		int index = Mathf.RoundToInt (posX / MainMenuManager.levelInterval);
		float x = index * MainMenuManager.levelInterval;
		if (x < MainMenuManager.minLevelPositionX) {
			x = MainMenuManager.minLevelPositionX;
		} else if (x > MainMenuManager.maxLevelPositionX) {
			x = MainMenuManager.maxLevelPositionX;
		}
		return x;
	}
}
