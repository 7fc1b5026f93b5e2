// Stand-ins for the plugins that the scripts call and that can't be had here: the vehicle physics kit
// (RCC_Camera, RCC_AICarController), Google Analytics, the Android dialog and toast plugin, the ad
// plugins (AdsHandler, AdmobAd) and the in-app store plugin (namespace Stores). They print what the
// analytics, the phone or the ad service would get; no ad is shown and nothing is rewarded.
using System;
using UnityEngine;

/// <summary>The kit's follow camera: only the fields that CameraClippnig reads and sets.</summary>
public class RCC_Camera : MonoBehaviour {
	public float distance;
}

/// <summary>The kit's AI driver: only the waypoint that it drives to.</summary>
public class RCC_AICarController : MonoBehaviour {
	public int currentWaypoint;
}

public class GoogleAnalytics {
	public static readonly GoogleAnalytics instance = new GoogleAnalytics ();
	public void LogScreen (string title) { Console.WriteLine ("Analytics: " + title); }
}

public class AndroidDialogAndToastBinding {
	public static readonly AndroidDialogAndToastBinding instance = new AndroidDialogAndToastBinding ();

	public void toastLong (string text) { Console.WriteLine ("Toast: " + text); }

	public void dialogBoxWithThreeButtons (string title, string message, string yes, string no, string later, string id, string callback) {
		Console.WriteLine ("Dialog: " + title + " - " + message + " [" + yes + "] [" + no + "] [" + later + "]");
	}
}

public class AdsHandler {
	public static readonly AdsHandler Instance = new AdsHandler ();
	public void change_priority (int priority) { Console.WriteLine ("Ads: priority " + priority); }
	public void LoadAd () { Console.WriteLine ("Ads: an ad is asked for"); }
}

public class AdmobAd {
	static readonly AdmobAd instance = new AdmobAd ();
	public static AdmobAd Instance () { return instance; }
	public void LoadInterstitialAd (bool show) { Console.WriteLine ("Ads: an interstitial ad is asked for"); }
}

namespace Stores {
	/// <summary>The store plugin's namespace, which three scripts import and none calls. Nothing is bought here.</summary>
	public class Store { }
}
