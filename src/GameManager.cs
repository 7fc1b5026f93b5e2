/*
 * Sets up and times one level. Awake reads the Level and Vehicle prefs, fills the spawn and ending
 * point lists from their parents' children, places the chosen car at the level's spawn point,
 * activates one random ending point and spawns police cars on random waypoints. Update counts
 * levelTime down while not paused or over, ends the level when Count reaches the level's hit limit
 * or time runs out, and refreshes the hit text. Each ending writes an outcome to the GameOver pref
 * before loading the Game Over scene, where GameOver reads it.
 */
using Stores;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

	public static GameManager Instance;
	/// <summary>
	/// Static, so it is shared by every instance and outlives scene loads; while it is true, Update
	/// skips the countdown and the end checks.
	/// </summary>
	public static bool isLevelCompleted;

	public GameObject wayPointContainer;
	public GameObject playerCarInstantiatePointParent;
	public GameObject endingPointParent;
	public GameObject help;

	public Text timeText;
	public Text hitText;

	public GameObject pauseDialog;
	public GameObject loading;


	[HideInInspector]
	public bool isPause;
	[HideInInspector]
	public bool isGameOver;
	private int vehiclePrefs;
	[HideInInspector]
	public int Count;
	private int levelPrefs;
	[HideInInspector]
	public Transform currentEndingPoint;

	public LevelInfo[] levelInfo;

	[HideInInspector]
	public List<Transform> policeVehicles = new List<Transform>();

	[HideInInspector]
	public List<Transform> instansiatedVehicles = new List<Transform>(); 

	[HideInInspector]
	public List<Transform> playerCarInstaniatePointList = new List<Transform>();

	[HideInInspector]
	public List<GameObject> endingPointList = new List<GameObject>();

	[HideInInspector]
	public List<Transform> playerCars = new List<Transform>();



	/// <summary>
	/// Replaced in Awake by the level's time; counted down in seconds.
	/// </summary>
	private float	levelTime = 50 ;

	void Awake () {

		if (Application.platform == RuntimePlatform.Android)
			GoogleAnalytics.instance.LogScreen ("Game Play level = " + PlayerPrefs.GetInt ("Level"));

		// Must run first: the spawn calls index with levelPrefs and vehiclePrefs, and the point
		// lists must be filled before the player car is placed.
		InitializeValies ();
		AddInstantiatePointsInList ();

		InstansiatePlayercar ();
	
		IntansiatePoliceCarsAtRandomPoint ();

	}

	void IntansiatePoliceCarsAtRandomPoint () {

		// Level is 1-based, so level 1 reads levelInfo[0].
		for (int i = 0; i < levelInfo [levelPrefs - 1].NumberofPoliceCars; i++) {

			int rndPoint = Random.Range (0, wayPointContainer.transform.childCount);

			// Integer Random.Range excludes its upper bound, so this always takes the first police
			// prefab; the AI then starts from the waypoint it spawned on.
			Transform car = Instantiate (policeVehicles [Random.Range (0, 1)],
				wayPointContainer.transform.GetChild (rndPoint).position, 
				Quaternion.identity) as Transform;

			instansiatedVehicles.Add (car);

			RCC_AICarController carController = car.GetComponent<RCC_AICarController> ();
			carController.currentWaypoint = rndPoint;

		}

	}

	void AddInstantiatePointsInList () {

		for (int i = 0; i < playerCarInstantiatePointParent.transform.childCount; i++) {

			playerCarInstaniatePointList.Add (playerCarInstantiatePointParent.transform.GetChild (i));
		}

		for (int k = 0; k < endingPointParent.transform.childCount; k++) {
			endingPointList.Add (endingPointParent.transform.GetChild (k).gameObject);
		}

	}
	void Start () {

		if (levelPrefs == 1) {
			help.SetActive (true);
		}

	}

	void InstansiatePlayercar () {

		Instantiate (playerCars [vehiclePrefs - 1],
			playerCarInstaniatePointList [levelPrefs - 1].position, playerCarInstaniatePointList [levelPrefs - 1].rotation);

		int rndEndingPoint = Random.Range (0, endingPointList.Count);
		endingPointList [rndEndingPoint].SetActive (true);

		currentEndingPoint = endingPointList [rndEndingPoint].transform;

	}

	void InitializeValies () {
		//selecting levels from here:
		SetQualitySetting ();
		levelPrefs = PlayerPrefs.GetInt ("Level");
		levelTime = levelInfo [levelPrefs - 1].levelTime;
		vehiclePrefs = PlayerPrefs.GetInt ("Vehicle");

		Instance = this;
	}

	void SetQualitySetting () {

		if (PlayerPrefs.GetInt ("Settings") == 0) {
			
			QualitySettings.SetQualityLevel (2);
		}
		if (PlayerPrefs.GetInt ("Settings") == 1) {

			QualitySettings.SetQualityLevel (3);
		}
		if (PlayerPrefs.GetInt ("Settings") == 2) {

			QualitySettings.SetQualityLevel (4);
		}
	}

	void Update () {

		if (!isLevelCompleted) {

			if (!isPause) {

				if (!isGameOver) {
					TimeControl ();

					// Compared with ==, so the level fails exactly when Count reaches the hit
					// limit.
					if (Count == levelInfo [levelPrefs - 1].hits) LevelFailed ();
					
				}
			}

			// Checked even while paused, though time only drops when not paused.
			if (levelTime <= 0) {

				TimeOver ();
			}
		}

		//texts:
		hitText.text = Count + " /" + levelInfo [levelPrefs - 1].hits;
	}

	public void LevelComplete () {

		PlayerPrefs.SetString ("GameOver", "Success");
		//money calculate time: 
		RewardCalculation ();
		isGameOver = true;
		PlayerPrefs.SetInt ("TimeRemaing", (int)levelTime);
		SceneManager.LoadScene ("Game Over");
	}

	/// <summary>
	/// Bands by seconds left: 45 gives 80, 20 gives 70 and 5 gives 50; exactly 60, 30 or 10, or 0
	/// and below, write nothing and leave the previous EarningPerLevel.
	/// </summary>
	void RewardCalculation () {
		if (levelTime > 60) {
			PlayerPrefs.SetInt ("EarningPerLevel", 100);
		} else if (levelTime > 30 && levelTime < 60) {
			PlayerPrefs.SetInt ("EarningPerLevel", 80);
		} else if (levelTime > 10 && levelTime < 30) {
			PlayerPrefs.SetInt ("EarningPerLevel", 70);
		}else if (levelTime < 10 && levelTime > 0) {
			PlayerPrefs.SetInt ("EarningPerLevel", 50);
		}
	} 

	public void LevelFailed () {

		PlayerPrefs.SetString ("GameOver", "Failed");
		SceneManager.LoadScene ("Game Over");

	}

	public void TimeOver () {

		PlayerPrefs.SetString ("GameOver", "TimeUp");
		SceneManager.LoadScene ("Game Over");

	}

	public void TimeControl () {
		
		// TimeSpan.ToString yields hh:mm:ss with an optional fraction, so 75.5 seconds shows 1:15
		// and 42.3 shows 42 Sec.
		System.TimeSpan t = System.TimeSpan.FromSeconds (levelTime);

		if (t >= System.TimeSpan.FromSeconds (60)) {
			timeText.text = t.ToString ().Substring (4, 4);
		} else {
			timeText.text = t.ToString ().Substring (6, 2) + " Sec";
		}

		levelTime -= Time.deltaTime;
	}

	public void Pause () {
		isPause = true;
		Time.timeScale = 0.0001f;
		pauseDialog.SetActive (true);
	}
		

	public void Skip () {

		PlayerPrefs.SetString ("GameOver", "Skip");
		SceneManager.LoadScene ("Game Over");

	}

	public void Menu () {
		loading.SetActive(true);
		Time.timeScale = 1f;
		SceneManager.LoadScene ("Vehicle Selection");
	}

	public void Restart () {
		isPause = false;
		Time.timeScale = 1f;
		loading.SetActive (true);
		
		// Purchasing 1 reloads Main at once; otherwise waitforRestart waits two seconds and, on
		// Android, loads an ad first.
		if(PlayerPrefs.GetInt("Purchasing") == 1){
			SceneManager.LoadScene ("Main");
		}
		else {
			StartCoroutine(waitforRestart());
		}
		
	}

	public void Resume () {
		isPause = false;
		Time.timeScale = 1f;
		pauseDialog.SetActive (false);

	}
	
	IEnumerator waitforRestart () {
		yield return new WaitForSeconds(2);

		if(Application.platform == RuntimePlatform.Android) {
					AdsHandler.Instance.LoadAd ();
				}
		SceneManager.LoadScene ("Main");
		StopCoroutine ("waitforNext");
	}

}

/// <summary>
/// Per-level settings read at Level - 1: police car count, time in seconds, and the hit count that
/// fails the level.
/// </summary>
[System.Serializable]
public class LevelInfo {

	public int NumberofPoliceCars;
	public int levelTime;
	public int hits;
}
