/*
 * Shows the result screen for the outcome stored in the GameOver pref. Success plays the complete
 * clip, fills the reward and time texts, adds EarningPerLevel to TotalEarning and may raise
 * UnlockedLevel; Failed and TimeUp play the failure clip and open their dialogs, and any other
 * value opens none. The buttons reload Main, advancing Level for Next, or return to vehicle
 * selection; unless Purchasing is 1, the reloads wait two seconds and request an ad first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.XPath;
using Stores;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOver : MonoBehaviour {

	string gameOverPref;
	AudioSource audioSource;
	public GameObject levelCompleteDialog;
	public GameObject TimeUpDialog;
	public GameObject levelFailedDialog;
	public GameObject rateUsAskingDialog;
	public GameObject rateUsOriginalDialog;
	public GameObject loading;

	public AudioClip levelComplete;
	public AudioClip levelFailed;
	public AudioClip click;

	void Awake () {
		AdmobAd.Instance().LoadInterstitialAd(true);
	}

	void Start () {

		GoogleAnalytics.instance.LogScreen ("Game Over");

		audioSource = GetComponent<AudioSource> ();
		gameOverPref = PlayerPrefs.GetString ("GameOver");
		Debug.Log ("Game Over Prefs = " + gameOverPref);
		if (gameOverPref == "Success") {
			LevelComplete ();
		} else if (gameOverPref == "Failed") {
			PlayAudioOneShot (levelFailed);
			levelFailedDialog.SetActive (true);
		} else if (gameOverPref == "TimeUp") {
			PlayAudioOneShot (levelFailed);
			TimeUpDialog.SetActive (true);
		}

	}

	void LevelComplete () {
		PlayAudioOneShot (levelComplete);
		levelCompleteDialog.SetActive (true);
		// The texts are found by name under the dialog's first child, so renaming them breaks
		// these lookups.
		levelCompleteDialog.transform.GetChild (0).FindChild ("Coins Text").GetComponent<Text> ().text = PlayerPrefs.GetInt ("EarningPerLevel").ToString ();
		levelCompleteDialog.transform.GetChild (0).FindChild ("TimeText").GetComponent<Text> ().text = PlayerPrefs.GetInt ("TimeRemaing").ToString () + " Sec";
		PlayerPrefs.SetInt ("TotalEarning", PlayerPrefs.GetInt ("TotalEarning") + PlayerPrefs.GetInt ("EarningPerLevel"));

		// Only a win on the highest unlocked level opens the next one; replays of earlier levels
		// leave it unchanged.
		if(PlayerPrefs.GetInt("Level") == PlayerPrefs.GetInt ("UnlockedLevel")) {
			PlayerPrefs.SetInt ("UnlockedLevel",PlayerPrefs.GetInt ("UnlockedLevel") + 1);
		}

		if (PlayerPrefs.GetInt ("RateUs") == 0) {
		
			int level = PlayerPrefs.GetInt ("Level");
		
			// Asks on levels 3, 6, 9 and so on until RateUs is set to 1.
			if (level % 3 == 0) {
				AndroidDialogAndToastBinding.instance.dialogBoxWithThreeButtons ("Would You Like To Rate Us", "Are You Enjoying Our Game", "Yes", "Never", "Later", "144", "RateusAsking");
			}
		
		}


		// From level 30 on, Next is hidden.
		if (PlayerPrefs.GetInt ("Level") >= 30) {
			levelCompleteDialog.transform.GetChild (0).FindChild("Next").gameObject.SetActive (false);
		}
	}


	public void PlayAudioOneShot (AudioClip clip) {
		audioSource.PlayOneShot (clip);
	}

	public void MenuBUtton () {
		loading.SetActive(true);
		SceneManager.LoadScene ("Vehicle Selection");
	}

	public void RestartButton () {
		loading.SetActive(true);
		
		if(PlayerPrefs.GetInt("Purchasing") == 1){
			// Reloads "Main" at once, with no wait or ad.
			SceneManager.LoadScene ("Main");
		}
		else {
			StartCoroutine(waitforRestart());
		}
	}

	

	public void NextButton () {
		loading.SetActive(true);
		// Purchasing 1 advances Level and loads Main at once; otherwise waitforNext does both
		// after two seconds and an ad request.
		if(PlayerPrefs.GetInt("Purchasing") == 1){
			loading.SetActive(true);
			PlayAudioOneShot (click);
			PlayerPrefs.SetInt ("Level", PlayerPrefs.GetInt ("Level") + 1);
			SceneManager.LoadScene ("Main");
		}
		else {
			StartCoroutine(waitforNext());
		}
	}

	public void RateUsAskingDialogYesButton () {
		rateUsAskingDialog.SetActive (false);
		rateUsOriginalDialog.SetActive (true);
	}

	public void RateUSOriginalDialogYesButton () {
		rateUsOriginalDialog.SetActive (false);
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.drivinggame");
		// Set after the link opens, so the rate prompt stops on later wins.
		PlayerPrefs.SetInt ("RateUs", 1);
	}
	

	IEnumerator waitforNext () {
		yield return new WaitForSeconds(2);
		PlayerPrefs.SetInt ("Level", PlayerPrefs.GetInt ("Level") + 1);

		AdsHandler.Instance.LoadAd ();
		SceneManager.LoadScene ("Main");
		StopCoroutine ("waitforNext");
	}
	IEnumerator waitforRestart () {
		yield return new WaitForSeconds(2);
		AdsHandler.Instance.LoadAd ();
		SceneManager.LoadScene ("Main");
		StopCoroutine ("waitforNext");
	}
}
