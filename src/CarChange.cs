/*
 * Runs the vehicle selection screen. LeftFun and RightFun move activeObjectIdx through vehicleList
 * with wraparound and show only the matching vehicle and Car_Specs entry, while setLocks uses the
 * PlayerPrefs ownership flags to decide whether the buy button shows and whether isLocked blocks
 * progress. Buying goes from BuyFun to showDialogs and the unlock dialog, then UnlockYesFun calls
 * unlockFunction, which deducts TotalEarning and stores the flag. NextBtnFun saves the choice as
 * the Vehicle pref and opens the level selection panel, after a two-second loading wait and an ad
 * load unless Purchasing is 1. Upgrade spends earnings on per-car level counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CarChange : MonoBehaviour {

	public GameObject levelSelectionPanel;

	GameObject[] objects;
	GameObject activeObject;
	/// <summary>
	/// True only when setLocks finds the shown vehicle not owned; BuyFun and NextBtnFun act on it.
	/// </summary>
	bool isLocked;

	public Text totalEarningTxt;
	public Text priceText;
	public Vector3 cameraOffset;
	public GameObject lockedImage;
	/// <summary>
	/// Index into vehicleList, vehiclePrice and Car_Specs; the ownership keys are one higher, so
	/// index 1 reads Vehicle2.
	/// </summary>
	public int activeObjectIdx = 0;
	public GameObject rightButton;
	public GameObject leftButton;
	public GameObject[] vehicleList;
	public int[] vehiclePrice;
	public GameObject unlockDialog;
	public GameObject insuficientCash;
	public Transform[] Car_Specs;
	public GameObject buyBtn;
	public GameObject loading;
	public GameObject freeCashDialog;
	public GameObject quality;

	void Awake () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void OnEnable () {
		if(Application.platform == RuntimePlatform.Android) {
			GoogleAnalytics.instance.LogScreen ("Vehicle Selction - Main Menu");
		}
	}

	void Start () {

		// GetInt gives 0 for a missing key, so only the first run opens the quality dialog and
		// writes the Buttons controls default.
		if(PlayerPrefs.GetInt("qualitysetdialog") == 0) {
			quality.SetActive(true);
			PlayerPrefs.SetString("Controls","Buttons");
			PlayerPrefs.SetInt("qualitysetdialog",1);
		}

		GetComponent<QualitySettingController>().CheckPrefsAndSetQuality();
		isLocked = false;
		totalEarningTxt.text = "$" + PlayerPrefs.GetInt ("TotalEarning");
		// Written on every start, so index 0 is always owned and setLocks never locks it.
		PlayerPrefs.SetInt ("Vehicle1", 1);
		setLocks ();

	}

	void Update () {

		totalEarningTxt.text = "$"+ PlayerPrefs.GetInt ("TotalEarning");

		if (Input.GetKey (KeyCode.Escape))
			Application.Quit ();

	}



	public void LeftFun () {
		// Wraps forward: with four vehicles, index 3 goes to 0.
		activeObjectIdx = activeObjectIdx + 1;
		if (activeObjectIdx >= vehicleList.Length )
			activeObjectIdx = 0;
		
		setAllGameObjectFalse (vehicleList);
		setLocks ();
		priceText.text = "$" + vehiclePrice [activeObjectIdx].ToString ();

		setGameObjectActive (vehicleList, activeObjectIdx);
		Debug.Log (activeObjectIdx);
	}

	public void RightFun () {
		// Wraps backward: index 0 goes to the last vehicle.
		activeObjectIdx= activeObjectIdx - 1;
		if (activeObjectIdx < 0)
			activeObjectIdx = vehicleList.Length - 1;
		
		setAllGameObjectFalse (vehicleList);
		setLocks ();
		priceText.text = "$" + vehiclePrice [activeObjectIdx].ToString ();
		setGameObjectActive (vehicleList, activeObjectIdx);
		Debug.Log (activeObjectIdx);
	}

	/// <summary>
	/// Hides left at min and right at max, with both shown in between; when min equals max the last
	/// check wins and only left stays visible.
	/// </summary>
	void setLeftRightButtons(int number, int min, int max) {
		if (number != min && number != max) {
			rightButton.SetActive (true);
			leftButton.SetActive (true);
		} 
		if (number == min) {
			leftButton.SetActive (false);
			rightButton.SetActive (true);
		} 
		if (number == max) {
			rightButton.SetActive (false);
			leftButton.SetActive (true);
		}
	}

	void showDialogs () {
		// Only indices 1 to 3 can open the unlock dialog, and cash must be at least the price.
		// Anything else shows the toast.
		if (activeObjectIdx == 1 && PlayerPrefs.GetInt ("TotalEarning")>= vehiclePrice [1] && PlayerPrefs.GetInt ("Vehicle2")==0) {
			unlockDialog.SetActive (true);
		} else if (activeObjectIdx == 2 && PlayerPrefs.GetInt ("TotalEarning")>= vehiclePrice [2] && PlayerPrefs.GetInt ("Vehicle3")==0) {
			unlockDialog.SetActive (true);
		} else if (activeObjectIdx == 3 && PlayerPrefs.GetInt ("TotalEarning")>= vehiclePrice [3] && PlayerPrefs.GetInt ("Vehicle4")==0) {
			unlockDialog.SetActive (true);
		}else {
			AndroidDialogAndToastBinding.instance.toastLong("You Have Not Enough Cash");
			}
	}

	/// <summary>
	/// Checks cash again before deducting, so 500 earned with a price of 300 leaves 200 and sets
	/// the owned flag; only indices 1 and 2 are handled here.
	/// </summary>
	void unlockFunction () {

		if (activeObjectIdx == 1 && PlayerPrefs.GetInt ("TotalEarning") >= vehiclePrice [1]) {
			PlayerPrefs.SetInt ("TotalEarning", PlayerPrefs.GetInt ("TotalEarning") - vehiclePrice [1]);
			PlayerPrefs.SetInt ("Vehicle2", 1);
			buyBtn.GetComponent<Image> ().color = new Color (1f, 1f, 1f, .5f);
			buyBtn.SetActive (false);
			isLocked = false;

		}

		if (activeObjectIdx == 2 && PlayerPrefs.GetInt ("TotalEarning") >= vehiclePrice [2]) {
			PlayerPrefs.SetInt ("TotalEarning", PlayerPrefs.GetInt ("TotalEarning") - vehiclePrice [2]);
			buyBtn.GetComponent<Image> ().color = new Color (1f, 1f, 1f, .5f);
			buyBtn.SetActive (false);
			PlayerPrefs.SetInt ("Vehicle3", 1);
			isLocked = false;
		}


	}


	/// <summary>
	/// Starts from unlocked with a hidden, half-transparent buy button, then for indices 0 to 2
	/// whose owned flag is 0 shows it fully opaque and sets isLocked; other indices stay unlocked.
	/// </summary>
	void setLocks () {
		buyBtn.SetActive (false);
		lockedImage.SetActive (false);
		buyBtn.GetComponent<Image> ().color = new Color (1f, 1f, 1f, .5f);
		isLocked = false;
		if (activeObjectIdx == 0 && PlayerPrefs.GetInt ("Vehicle1") == 0) {
			buyBtn.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			buyBtn.SetActive (true);
			isLocked = true;

		}
		if (activeObjectIdx == 1 && PlayerPrefs.GetInt ("Vehicle2") == 0) {
			buyBtn.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			lockedImage.SetActive (false);
			buyBtn.SetActive (true);
			isLocked = true;

		}
		if (activeObjectIdx == 2 && PlayerPrefs.GetInt ("Vehicle3") == 0) {
			buyBtn.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			lockedImage.SetActive (false);
			buyBtn.SetActive (true);
			isLocked = true;

		}
	}

	public void FreeCashYesButton () {
		freeCashDialog.SetActive (false);
		PlayerPrefs.SetInt ("FreeCashAdds", 1);
		AdsHandler.Instance.change_priority (2);
		AdsHandler.Instance.LoadAd ();
	}

	/// <summary>
	/// Hides Car_Specs at the same indices, so Car_Specs needs at least as many entries as mlist.
	/// </summary>
	void setAllGameObjectFalse (GameObject[] mlist)	{
		for (int i = 0; i < mlist.Length; i++) {
			mlist [i].gameObject.SetActive (false);
			Car_Specs [i].gameObject.SetActive (false);
		}
	}

	void setGameObjectActive (GameObject[] mlist, int n) {
		Car_Specs[n].gameObject.SetActive(true);
		mlist [n].gameObject.SetActive (true);
	}

	public void BackButtonFun () {
		SceneManager.LoadScene ("Main Menu");
	}

	public void CashOKBtnFun () {
		insuficientCash.SetActive (false);
	}

	public void buslockfun () {
		unlockDialog.SetActive (false);
	}

	public void BuyFun () {
		if(isLocked)
		showDialogs ();
	}

	public void UnlockYesFun () {
		unlockFunction ();
		unlockDialog.SetActive (false);

	}

	public void UnlockNoBtn () {
		unlockDialog.SetActive (false);
	}

	public void FreeCashButon () {
		freeCashDialog.SetActive (true);
	}

	public void NextBtnFun () {

		// showDialogs leaves isLocked as it is, so a locked vehicle only gets the dialog or toast
		// and nothing is saved.
		if(isLocked)
		showDialogs ();
		if (!isLocked) {
			// Saved 1-based; GameManager takes one off to pick from playerCars.
			PlayerPrefs.SetInt ("Vehicle", activeObjectIdx + 1);	
			if(PlayerPrefs.GetInt("Purchasing") == 1){
				levelSelectionPanel.SetActive (true);
				gameObject.SetActive (false);
			}else {
				loading.SetActive(true);
				StartCoroutine(wait());
			}
		}
	}
	/// <summary>
	/// After two seconds, loads an ad, then swaps this panel for level selection and hides the
	/// loading object.
	/// </summary>
	IEnumerator wait () {
		yield return new WaitForSeconds(2);
		AdsHandler.Instance.LoadAd ();
		levelSelectionPanel.SetActive (true);
		gameObject.SetActive (false);
		loading.SetActive(false);
		StopCoroutine(wait());
	}


	public void OpenLink (string link) {
		Application.OpenURL (link);
	}

	/// <summary>
	/// Costs 10 of TotalEarning per call and returns unchanged below 10. The level only rises when
	/// the key already exists, so successive calls store 0, 1, 2; an index above 3 deducts but
	/// stores nothing.
	/// </summary>
	public void Upgrade () {
		int level = 0;

		if (PlayerPrefs.GetInt ("TotalEarning") < 10)
			return;
		
		PlayerPrefs.SetInt ("TotalEarning", PlayerPrefs.GetInt ("TotalEarning") - 10);


		switch (activeObjectIdx) {

		case 0:
			if (PlayerPrefs.HasKey ("UCar1")) {
				level = PlayerPrefs.GetInt ("UCar1");
				level++;
			}
			PlayerPrefs.SetInt ("UCar1", level);
			Debug.Log ("Car Upgraded to Level " + PlayerPrefs.GetInt ("UCar1"));
			break;

		case 1:
			if (PlayerPrefs.HasKey ("UCar2")) {
				level = PlayerPrefs.GetInt ("UCar2");
				level++;
			}
			PlayerPrefs.SetInt ("UCar2", level);
			Debug.Log ("Car Upgraded to Level " + PlayerPrefs.GetInt ("UCar2"));
			break;

		case 2:
			if (PlayerPrefs.HasKey ("UCar3")) {
				level = PlayerPrefs.GetInt ("UCar3");
				level++;
			}
			PlayerPrefs.SetInt ("UCar3", level);
			Debug.Log ("Car Upgraded to Level " + PlayerPrefs.GetInt ("UCar3"));
			break;

		case 3:
			if (PlayerPrefs.HasKey ("UCar4")) {
				level = PlayerPrefs.GetInt ("UCar4");
				level++;
			}
			PlayerPrefs.SetInt ("UCar4", level);
			Debug.Log ("Car Upgraded to Level " + PlayerPrefs.GetInt ("UCar4"));
			break;

			}
	
	}

}
