using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is shared state: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test plays as the example does (Program.Start, typed lines, frames) and reads the screens, the
/// prefs and what the stand-ins printed.
/// </summary>
public abstract class Play {
	readonly StringWriter output = new StringWriter ();
	protected string screen;

	protected Play () {
		Console.SetOut (output);
		screen = Program.Start ();
	}

	protected string Press (params string[] lines) {
		foreach (var line in lines)
			screen = Program.Press (line);
		return screen;
	}

	/// <summary>What the stand-ins printed since the last call.</summary>
	protected string Printed () {
		// Clearing after each read means an assertion sees only what was printed since the
		// previous call.
		var text = output.ToString ();
		output.GetStringBuilder ().Clear ();
		return text;
	}

	/// <summary>
	/// Splits off the shown list; when nothing is shown, it yields one empty string.
	/// </summary>
	protected static string[] Shown (string screen) { return screen.Split ("shown: ") [1].Trim ().Split (", "); }

	/// <summary>
	/// First throws when no active object has the name.
	/// </summary>
	protected static GameObject Find (string name) { return Host.active.First (o => o.name == name); }

	protected string ToLevel (int level) {
		// Opens the level screen, waits its two seconds, picks the level and starts loading, then
		// waits ten frames, which the tests expect to end in the Main scene.
		return Press ("NextBtnFun", "wait 2", "LoadLevel " + level, "nextButtonFunction", "wait 0.2");
	}

	/// <summary>The result screen, with the prefs that a level leaves for it.</summary>
	protected string Over (string outcome, int level) {
		// Sets the prefs that the result scene reads; the empty press then runs the frame that
		// switches scenes and the new scene's first frame.
		PlayerPrefs.SetString ("GameOver", outcome);
		PlayerPrefs.SetInt ("Level", level);
		SceneManager.LoadScene ("Game Over");
		return Press ("");
	}
}

public class VehicleSelectionJobs : Play {

	[Fact]
	public void OpensWithTheQualityDialogOnlyTheFirstTime () {
		// With no Settings pref, GetInt reads 0, and QualitySettingController maps that to quality
		// level 0 + 2 = 2.
		Assert.Contains ("Quality Dialog", Shown (screen));
		Assert.Contains ("Cash: $0", screen);
		Assert.Equal ("Buttons", PlayerPrefs.GetString ("Controls"));
		Assert.Equal (1, PlayerPrefs.GetInt ("Vehicle1"));
		Assert.Equal (2, QualitySettings.GetQualityLevel ());
		// Prefs survive a scene switch, because only Program.Start clears them; Settings 1 should
		// give quality level 3.
		PlayerPrefs.SetInt ("Settings", 1);
		PlayerPrefs.SetInt ("TotalEarning", 40);
		SceneManager.LoadScene ("Vehicle Selection");
		Press ("");
		Assert.DoesNotContain ("Quality Dialog", Shown (screen));
		Assert.Contains ("Cash: $40", screen);
		Assert.Equal (3, QualitySettings.GetQualityLevel ());
	}

	[Fact]
	public void BrowsingWrapsAndShowsOnlyTheCarOnScreen () {
		// From Car 1, RightFun is expected to wrap to Car 3 and LeftFun to come back. The list
		// follows creation order, with Buy listed only for a car not owned.
		Press ("RightFun");
		Assert.Equal (new[] { "Vehicle Panel", "Car 3", "Spec 3", "Left", "Right", "Buy", "Quality Dialog" }, Shown (screen));
		Assert.Contains ("Price: $200", screen);
		Press ("LeftFun");
		Assert.Equal (new[] { "Vehicle Panel", "Car 1", "Spec 1", "Left", "Right", "Quality Dialog" }, Shown (screen));
		Assert.Contains ("Price: $0", screen);
	}

	[Fact]
	public void BuyingUnlocksACarOnlyWithTheCashForItsPrice () {
		PlayerPrefs.SetInt ("TotalEarning", 150);
		Press ("BuyFun");
		Assert.DoesNotContain ("Unlock Dialog", Shown (screen));
		Assert.DoesNotContain ("Toast", Printed ());
		// LeftFun from Car 1 lands on Car 2, priced 100, which 150 covers.
		Assert.Contains ("Unlock Dialog", Shown (Press ("LeftFun", "BuyFun")));
		Assert.DoesNotContain ("Unlock Dialog", Shown (Press ("UnlockNoBtn")));
		Assert.DoesNotContain ("Unlock Dialog", Shown (Press ("BuyFun", "buslockfun")));
		// Opens the not-enough-cash dialog by hand to try its OK button.
		Find ("Vehicle Panel").GetComponent<CarChange> ().insuficientCash.SetActive (true);
		Assert.DoesNotContain ("Not Enough Cash Dialog", Shown (Press ("CashOKBtnFun")));
		// 150 − 100 leaves 50, and Car 2 becomes owned, so Buy is no longer listed.
		Press ("BuyFun", "UnlockYesFun");
		Assert.Equal (50, PlayerPrefs.GetInt ("TotalEarning"));
		Assert.Equal (1, PlayerPrefs.GetInt ("Vehicle2"));
		Assert.Equal (new[] { "Vehicle Panel", "Car 2", "Spec 2", "Left", "Right", "Quality Dialog" }, Shown (screen));
		Press ("LeftFun", "BuyFun");
		Assert.Contains ("Toast: You Have Not Enough Cash", Printed ());
	}

	[Fact]
	public void UpgradeCostsTenAndCountsFromZero () {
		PlayerPrefs.SetInt ("TotalEarning", 25);
		// 25 pays for two upgrades at 10 each (25 → 15 → 5) but not a third; after two upgrades
		// the stored count is 1.
		Press ("Upgrade", "Upgrade", "Upgrade");
		Assert.Equal (1, PlayerPrefs.GetInt ("UCar1"));
		Assert.Contains ("Cash: $5", screen);
	}

	[Fact]
	public void FreeCashAsksForAnAd () {
		Assert.Contains ("Free Cash Dialog", Shown (Press ("FreeCashButon")));
		Assert.DoesNotContain ("Free Cash Dialog", Shown (Press ("FreeCashYesButton")));
		Assert.Equal (1, PlayerPrefs.GetInt ("FreeCashAdds"));
		Assert.Contains ("Ads: an ad is asked for", Printed ());
	}

	[Fact]
	public void NextOnAnOwnedCarShowsTheLevelsAfterTwoSeconds () {
		Assert.Contains ("Loading", Shown (Press ("NextBtnFun")));
		Assert.Equal (1, PlayerPrefs.GetInt ("Vehicle"));
		Assert.Equal ("Level Panel", Shown (Press ("wait 2")) [0]);
		Assert.Contains ("Ads: an ad is asked for", Printed ());
	}

	[Fact]
	public void NextOnALockedCarStays () {
		// Car 2 is not owned, so even after two seconds the vehicle screen stays and no vehicle is
		// stored.
		Press ("LeftFun", "NextBtnFun", "wait 2");
		Assert.Contains ("Toast: You Have Not Enough Cash", Printed ());
		Assert.Equal ("Vehicle Panel", Shown (screen) [0]);
		Assert.Equal (0, PlayerPrefs.GetInt ("Vehicle"));
	}

	[Fact]
	public void NextWhenPurchasedShowsTheLevelsAtOnce () {
		PlayerPrefs.SetInt ("Purchasing", 1);
		Assert.Equal ("Level Panel", Shown (Press ("NextBtnFun")) [0]);
	}

	[Fact]
	public void LinkQuitAndBack () {
		// The whole URL stays one argument, since only the first space splits the line.
		Press ("OpenLink https://example.com/more");
		Assert.Contains ("Opens https://example.com/more", Printed ());
		// Escape is expected to set Host.quitting; the test can go on because Program.Press,
		// unlike Main's loop, never checks that flag.
		Press ("Escape");
		Assert.True (Host.quitting);
		Assert.StartsWith ("[Main Menu]", Press ("BackButtonFun"));
	}
}

public class LevelSelectionJobs : Play {

	[Fact]
	public void OpensWithTheUnlockedLevelsFree () {
		var shown = Shown (Press ("NextBtnFun", "wait 2"));
		Assert.DoesNotContain ("Lock 1", shown);
		Assert.Contains ("Lock 2", shown);
		// With level 3 unlocked and a Level of 7 left over, reopening frees Lock 3, keeps Lock 4
		// and resets Level to 1.
		PlayerPrefs.SetInt ("UnlockedLevel", 3);
		PlayerPrefs.SetInt ("Level", 7);
		shown = Shown (Press ("BackButton", "NextBtnFun", "wait 2"));
		Assert.DoesNotContain ("Lock 3", shown);
		Assert.Contains ("Lock 4", shown);
		Assert.Equal (1, PlayerPrefs.GetInt ("Level"));
		Assert.Equal (4, QualitySettings.GetQualityLevel ());
	}

	[Fact]
	public void OpensAfterTheLastLevelIsDone () {
		PlayerPrefs.SetInt ("UnlockedLevel", 31);
		Assert.DoesNotContain ("Lock 30", Shown (Press ("NextBtnFun", "wait 2")));
		Assert.Equal (1, PlayerPrefs.GetInt ("Level"));
	}

	[Fact]
	public void PlayLoadsTheChosenLevelOnlyWhenUnlocked () {
		PlayerPrefs.SetInt ("UnlockedLevel", 2);
		Press ("NextBtnFun", "wait 2", "LoadLevel 3", "nextButtonFunction");
		Assert.Contains ("Toast: Please Play the Previous Level First", Printed ());
		// The empty line runs one more frame, which shows the loading text at 33%; wait 0.1 adds
		// five frames, enough to reach Main.
		Press ("LoadLevel 2", "nextButtonFunction", "");
		Assert.Equal (2, PlayerPrefs.GetInt ("Level"));
		Assert.Contains ("Loading Text: Loading...33%", screen);
		Assert.StartsWith ("[Main]", Press ("wait 0.1"));
	}

	[Fact]
	public void PlayWithNoLevelDoesNothing () {
		Press ("NextBtnFun", "wait 2");
		PlayerPrefs.SetInt ("Level", 0);
		Press ("nextButtonFunction", "wait 1");
		Assert.StartsWith ("[Vehicle Selection]", screen);
		Assert.DoesNotContain ("Loading", Shown (screen));
	}

	[Fact]
	public void BackShowsTheVehiclesAgain () {
		var shown = Shown (Press ("NextBtnFun", "wait 2", "BackButton"));
		Assert.Equal ("Vehicle Panel", shown [0]);
		Assert.DoesNotContain ("Level Panel", shown);
	}

	[Fact]
	public void UnlockByAd () {
		// Asking to unlock by ad stores the request and sets the ad priority to 2.
		Press ("NextBtnFun", "wait 2", "unlocklevelbutton");
		Assert.Equal (1, PlayerPrefs.GetInt ("UnlockeLevelAdd"));
		Assert.Contains ("Ads: priority 2", Printed ());
		PlayerPrefs.SetInt ("UnlockedLevel", 4);
		var shown = Shown (Press ("UnityAddUnlockLevel"));
		Assert.DoesNotContain ("Lock 4", shown);
		Assert.Contains ("Lock 5", shown);
	}
}

public class LevelJobs : Play {

	[Fact]
	public void StartsTheChosenCarAtTheLevelsSpawnPoint () {
		// Owning car 2 and unlocking level 21 lets LeftFun pick car 2 and lets ToLevel reach level
		// 21.
		PlayerPrefs.SetInt ("Vehicle2", 1);
		PlayerPrefs.SetInt ("UnlockedLevel", 21);
		Press ("LeftFun");
		var shown = Shown (ToLevel (21));
		Assert.Equal (Find ("Spawn 21").transform.position, Find ("Car 2(Clone)").transform.position);
		Assert.Single (shown, name => name.StartsWith ("Ending Point"));
		var police = Host.active.Where (o => o.name == "Police Car(Clone)").ToList ();
		// Level 21 reads levelInfo[20], so 1 + 20 / 10 = 3 police cars, each placed at the
		// waypoint its controller drives to.
		Assert.Equal (3, police.Count);
		foreach (var car in police)
			Assert.Equal (Find ("Waypoints").transform.GetChild (car.GetComponent<RCC_AICarController> ().currentWaypoint).position, car.transform.position);
		Assert.DoesNotContain ("Help", shown);
		Press ("Menu");
		Assert.Contains ("Help", Shown (ToLevel (1)));
	}

	[Fact]
	public void TheClockCountsDownAndHitsFail () {
		ToLevel (1);
		// The 90-second clock reads 1:29 once play begins; below a minute it turns to seconds, 29
		// Sec after sixty more.
		Assert.Contains ("Time: 1:29", screen);
		Assert.Contains ("Hits: 0 /5", screen);
		Assert.Contains ("Time: 29 Sec", Press ("wait 60"));
		// Count 5 reaches the level's limit of 5 hits, which fails the level and loads the result
		// scene.
		Press ("Count 5");
		Assert.Equal ("Failed", PlayerPrefs.GetString ("GameOver"));
		Assert.StartsWith ("[Game Over]", screen);
	}

	[Fact]
	public void TimeUpEndsTheLevel () {
		ToLevel (1);
		Assert.StartsWith ("[Game Over]", Press ("wait 90"));
		Assert.Equal ("TimeUp", PlayerPrefs.GetString ("GameOver"));
	}

	[Fact]
	public void CompletingPaysByTheTimeLeft () {
		ToLevel (1);
		// Each pair is the seconds waited and the reward expected; time left is 89 minus the wait,
		// so 100 is paid at 89 seconds left and 50 at 4. Restart and two seconds give a fresh
		// level 1 for the next pair.
		foreach (var (wait, reward) in new[] { (0, 100), (40, 80), (70, 70), (85, 50) }) {
			Assert.StartsWith ("[Game Over]", Press ("wait " + wait, "LevelComplete"));
			Assert.Equal ("Success", PlayerPrefs.GetString ("GameOver"));
			Assert.Equal (reward, PlayerPrefs.GetInt ("EarningPerLevel"));
			Assert.Equal (89 - wait, PlayerPrefs.GetInt ("TimeRemaing"));
			Press ("RestartButton", "wait 2");
		}
	}

	[Fact]
	public void PauseStopsTheClockUntilResume () {
		ToLevel (1);
		// Thirty seconds while paused leave the clock at 1:29, and ten seconds after Resume take
		// it to 1:19.
		Assert.Contains ("Pause Dialog", Shown (Press ("Pause", "wait 30")));
		Assert.Contains ("Time: 1:29", screen);
		Assert.DoesNotContain ("Pause Dialog", Shown (Press ("Resume", "wait 10")));
		Assert.Contains ("Time: 1:19", screen);
	}

	[Fact]
	public void RestartReloadsTheLevel () {
		ToLevel (1);
		Assert.Contains ("Loading", Shown (Press ("wait 10", "Restart")));
		Assert.Contains ("Time: 1:29", Press ("wait 2.5"));
		PlayerPrefs.SetInt ("Purchasing", 1);
		// With Purchasing set, the reload is immediate, so the screen is the new level's first
		// one, still at 1:30.
		Assert.Contains ("Time: 1:30", Press ("wait 10", "Restart"));
	}

	[Fact]
	public void MenuAndSkipLeaveTheLevel () {
		ToLevel (1);
		Assert.StartsWith ("[Vehicle Selection]", Press ("Menu"));
		ToLevel (1);
		// The result screen for Skip has no text and lists nothing, so it holds only its name and
		// an empty shown list.
		Assert.Equal ("[Game Over]\n  shown: \n", Press ("Skip"));
		Assert.Equal ("Skip", PlayerPrefs.GetString ("GameOver"));
	}
}

public class ResultJobs : Play {

	[Fact]
	public void ACompletedLevelPaysAndUnlocksTheNext () {
		ToLevel (1);
		// Drops earlier output so the checks below see only what completing the level printed.
		Printed ();
		var shown = Shown (Press ("LevelComplete"));
		Assert.Equal (new[] { "Level Complete Dialog", "Next" }, shown);
		Assert.Contains ("Coins Text: 100", screen);
		Assert.Contains ("TimeText: 89 Sec", screen);
		// 100 coins for 89 seconds left are added to a total of 0, and finishing level 1 unlocks
		// level 2.
		Assert.Equal (100, PlayerPrefs.GetInt ("TotalEarning"));
		Assert.Equal (2, PlayerPrefs.GetInt ("UnlockedLevel"));
		var printed = Printed ();
		Assert.Contains ("Plays Level Complete", printed);
		Assert.Contains ("Ads: an interstitial ad is asked for", printed);
	}

	[Fact]
	public void OnlyTheNewestLevelUnlocksTheNext () {
		PlayerPrefs.SetInt ("UnlockedLevel", 5);
		Over ("Success", 4);
		// Level 4 is below the newest unlocked level, 5, so nothing changes; finishing level 5
		// unlocks level 6.
		Assert.Equal (5, PlayerPrefs.GetInt ("UnlockedLevel"));
		Over ("Success", 5);
		Assert.Equal (6, PlayerPrefs.GetInt ("UnlockedLevel"));
	}

	[Fact]
	public void RatingIsAskedOnEveryThirdLevelUntilRated () {
		Over ("Success", 2);
		Over ("Success", 3);
		PlayerPrefs.SetInt ("RateUs", 1);
		Over ("Success", 6);
		// Only level 3 asks: level 2 is not a third level, and level 6 comes after RateUs is set.
		Assert.Single (Printed ().Split ('\n'), line => line.StartsWith ("Dialog: Would You Like To Rate Us"));
	}

	[Fact]
	public void TheLastLevelHasNoNext () {
		Assert.Equal (new[] { "Level Complete Dialog" }, Shown (Over ("Success", 30)));
	}

	[Fact]
	public void FailedAndTimeUpShowTheirDialogs () {
		Assert.Equal (new[] { "Level Failed Dialog" }, Shown (Over ("Failed", 1)));
		Assert.Equal (new[] { "Time Up Dialog" }, Shown (Over ("TimeUp", 1)));
		// Both outcomes play the Level Failed clip, so its line appears twice.
		Assert.Equal (2, Printed ().Split ("Plays Level Failed").Length - 1);
	}

	[Fact]
	public void NextPlaysTheFollowingLevelAfterTwoSeconds () {
		ToLevel (1);
		Press ("LevelComplete");
		Printed ();
		Assert.Contains ("Loading", Shown (Press ("NextButton")));
		Assert.StartsWith ("[Main]", Press ("wait 2"));
		Assert.Equal (2, PlayerPrefs.GetInt ("Level"));
		Assert.Contains ("Ads: an ad is asked for", Printed ());
	}

	[Fact]
	public void RestartAndMenu () {
		Over ("Failed", 4);
		Assert.StartsWith ("[Main]", Press ("RestartButton", "wait 2"));
		Assert.Equal (4, PlayerPrefs.GetInt ("Level"));
		Over ("Failed", 4);
		Assert.StartsWith ("[Vehicle Selection]", Press ("MenuBUtton"));
	}

	[Fact]
	public void NextWhenPurchasedLoadsTheLevelAtOnce () {
		PlayerPrefs.SetInt ("Purchasing", 1);
		Over ("Success", 1);
		Assert.StartsWith ("[Main]", Press ("NextButton"));
		Assert.Equal (2, PlayerPrefs.GetInt ("Level"));
	}

	[Fact]
	public void RestartWhenPurchasedLoadsTheLevelAtOnce () {
		PlayerPrefs.SetInt ("Purchasing", 1);
		Over ("Failed", 1);
		Assert.StartsWith ("[Main]", Press ("RestartButton"));
		Assert.Equal (1, PlayerPrefs.GetInt ("Level"));
	}

	[Fact]
	public void RateUs () {
		Over ("Success", 3);
		// Yes on the asking dialog opens the rating dialog; yes there opens the store link and
		// stores RateUs as 1.
		Assert.Contains ("Rate Us Dialog", Shown (Press ("RateUsAskingDialogYesButton")));
		Assert.DoesNotContain ("Rate Us Dialog", Shown (Press ("RateUSOriginalDialogYesButton")));
		Assert.Contains ("Opens https://play.google.com/store/apps/details?id=com.example.drivinggame", Printed ());
		Assert.Equal (1, PlayerPrefs.GetInt ("RateUs"));
	}
}

public class CameraJobs : Play {

	[Fact]
	public void TheCameraEasesInWhileSomethingIsNearAndBackOut () {
		ToLevel (1);
		var camera = Find ("Camera");
		var car = Find ("Car 1(Clone)").transform;
		var road = car.position;
		// The camera keeps its identity rotation, so forward is (0, 0, 1); this puts the car's
		// point collider on that axis, half a unit ahead.
		car.position = camera.transform.position + new Vector3 (0, 0, 0.5f);
		Press ("wait 1");
		Assert.InRange (camera.GetComponent<RCC_Camera> ().distance, 7.8f, 8f);
		car.position = road;
		// With the car back on the road, five seconds should ease the distance back to about 12.
		Press ("wait 5");
		Assert.InRange (camera.GetComponent<RCC_Camera> ().distance, 11.5f, 12.5f);
	}
}
