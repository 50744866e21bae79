/*
 * Shows the tip at start only if ShowHelpTip is set; closing clears it.
 */
using UnityEngine;

public class HelpTipManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		this.gameObject.SetActive (GamePlayerProfile.ShowHelpTip);
	}

	public void CloseMe(){
		GamePlayerProfile.ShowHelpTip = false;
		this.gameObject.SetActive (false);
	}
}
