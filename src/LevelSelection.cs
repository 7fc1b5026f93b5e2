/*
 * Runs the level selection panel. Each enable collects level buttons from the first 15 children of
 * the top and bottom parents, marks the unlocked ones, and resets the Level pref to 1. A level
 * button calls LoadLevel, which stores its number as Level; nextButtonFunction then refuses a
 * level above UnlockedLevel or loads Main asynchronously while showing a percentage in
 * loadingText. The static UnityAddUnlockLevel refreshes the unlocked buttons on the instance set
 * in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using Stores;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using System.Xml.XPath;


public class LevelSelection : MonoBehaviour
{
    public GameObject levelTopParent;
    public GameObject levelBottomParent;
    public GameObject loading;
    public GameObject vehicleSelectionPanel;

    public List<Button> levelButton = new List<Button>();

    public int levelNum = 1;
    public int unlockLevelNum;
    /// <summary>
    /// Set in Awake so the static UnityAddUnlockLevel can reach this panel.
    /// </summary>
    static LevelSelection instance;
    int ii;
    AsyncOperation asunc;

    public Text loadingText;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            GoogleAnalytics.instance.LogScreen("Level Selection");

        }

        // Each parent needs at least 15 children, as GetChild throws past its count.
        for (int i = 0; i < 15; i++)
        {
            levelButton.Add(levelTopParent.transform.GetChild(i).GetComponent<Button>());
        }

        for (int i = 0; i < 15; i++)
        {
            levelButton.Add(levelBottomParent.transform.GetChild(i).GetComponent<Button>());
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // GetInt gives 0 when the key is missing, so the first run seeds level 1 as unlocked.
        if (PlayerPrefs.GetInt("UnlockedLevel") == 0)
        {
            PlayerPrefs.SetInt("UnlockedLevel", 1);
            unlockLevelNum = PlayerPrefs.GetInt("UnlockedLevel");
        }
        else
        {
            unlockLevelNum = PlayerPrefs.GetInt("UnlockedLevel");
        }
        levelNum = 1;
        unlockLevels(unlockLevelNum);
        setLevelDefault();
        QualitySettings.SetQualityLevel(4);

        GoogleAnalytics.instance.LogScreen("Level Selection");

    }

    IEnumerator AsyncLoad() {
        asunc = SceneManager.LoadSceneAsync ("Main");
        	while (!asunc.isDone) {
					yield return null;
				}
	}

	void Update () {
	}

    public void nextButtonFunction()
    {
        // A Level of 0 means nothing is chosen, so the button does nothing.
        if (PlayerPrefs.GetInt("Level") == 0)
        {
            return;
        }

        // With UnlockedLevel 3, choosing 4 shows the toast, and 3 or lower starts loading.
        if (unlockLevelNum < levelNum)
        {
            AndroidDialogAndToastBinding.instance.toastLong("Please Play the Previous Level First");
        }

        else
        {
            Debug.Log("unlocked Level No = " + unlockLevelNum + " LevelNum = " + levelNum);
            loading.SetActive(true);
            StartCoroutine(AsynchronousLoad("Main"));
        }

    }

    void unlockLevels(int num)
    {
        for (int i = 0; i < num && i < levelButton.Count; i++)
        {
            // Child 1 of each button is hidden for levels 1 to num, as far as there are buttons.
            levelButton[i].transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    void setLevelDefault()
    {
        PlayerPrefs.SetInt("Level", 1);
        for (int i = 0; i < levelButton.Count; i++)
        {
            levelButton[i].transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void LoadLevel(string levelName)
    {
        setLevelDefault();
        Debug.Log("Level name" + levelName);
        // int.Parse throws if the button passes a name that is not a whole number.
        levelNum = int.Parse(levelName);
        Debug.Log("Level Number " + levelNum + " is Clicked ");
        PlayerPrefs.SetInt("Level", levelNum);
    }

    public void BackButton()
    {
        loadingText.text = string.Empty;
        vehicleSelectionPanel.SetActive(true);
        gameObject.SetActive(false);
    }

    public void unlocklevelbutton()
    {
        PlayerPrefs.SetInt("UnlockeLevelAdd", 1);
        AdsHandler.Instance.change_priority(2);
        AdsHandler.Instance.LoadAd();
    }

    public static void UnityAddUnlockLevel()
    {
        instance.unlockLevels(PlayerPrefs.GetInt("UnlockedLevel"));
    }

    IEnumerator AsynchronousLoad(string scene)
    {
        yield return null;

        AsyncOperation ao = SceneManager.LoadSceneAsync(scene);
        ao.allowSceneActivation = false;

        while (!ao.isDone)
        {
            // With activation held, progress stops at 0.9, so it is rescaled: 0.45 shows 50% and
            // 0.9 shows 100%.
            float progress = Mathf.Clamp01(ao.progress / 0.9f);
            loadingText.text = "Loading..." + (int)(progress * 100f) + "%";

            // Allowing activation lets isDone turn true, which ends the loop.
            if (ao.progress == 0.9f)
            {
                ao.allowSceneActivation = true;
            }

            yield return null;
        }

    }

}
