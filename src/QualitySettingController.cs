using UnityEngine;

/// <summary>
/// Sits beside CarChange. Applies the "Settings" pref as GameManager.SetQualitySetting does: 0, 1 and 2
/// give the quality levels 2, 3 and 4.
/// </summary>
public class QualitySettingController : MonoBehaviour {

	public void CheckPrefsAndSetQuality () {
		int settings = PlayerPrefs.GetInt ("Settings");
		if (settings >= 0 && settings <= 2) {
			QualitySettings.SetQualityLevel (settings + 2);
		}
	}
}
