// The host's part, which Unity plays in the game: it builds each scene in code (only the objects that
// the scripts' fields and look-ups need), runs the frames and presses the buttons that the player types.
// Each line of input is `NAME [ARG]` (a button: the public method NAME of a script on screen, or the
// public field NAME set to ARG), `wait SECONDS` or `Escape`; after it, one frame and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// Prints the first screen, then one screen per input line, until input ends or Host.quitting
	/// is set, which Application.Quit does.
	/// </summary>
	public static void Main () {
		Console.Write (Start ());
		string line;
		while (!Host.quitting && (line = Console.ReadLine ()) != null)
			Console.Write (Press (line));
	}

	/// <summary>A new run from the first scene; returns its screen.</summary>
	public static string Start () {
		// Builders must be registered before Host.Start switches to the first scene, because the
		// switch looks the builder up by name. A scene whose builder is empty shows only its name.
		Host.Register ("Vehicle Selection", VehicleSelection);
		Host.Register ("Main", Level);
		Host.Register ("Game Over", Result);
		Host.Register ("Main Menu", () => { });
		Host.Start ("Vehicle Selection");
		// Host.Start only builds the scene and sends Awake and OnEnable; this frame sends Start
		// and Update before the first screen is read.
		Host.Frame ();
		return Show ();
	}

	/// <summary>Does one typed line, runs a frame (and the new scene's first one) and returns the screen.</summary>
	public static string Press (string line) {
		// Splits at the first space only, so an argument keeps its own spaces; an empty line just
		// runs the frames below.
		var words = line.Trim ().Split (' ', 2);
		string arg = words.Length > 1 ? words [1] : null;
		if (words [0] == "wait") {
			// Seconds become frames of Host.step: wait 2 gives 2 / 0.02 = 100 frames, and wait 0.1
			// gives 5. float.Parse throws when no number follows wait.
			for (int i = (int)Math.Round (float.Parse (arg, CultureInfo.InvariantCulture) / Host.step); i > 0; i--)
				Host.Frame ();
		} else if (words [0] == "Escape") {
			// Host clears held keys at the end of each frame, so Input.GetKey sees Escape only
			// during the frame run below.
			Host.Hold (KeyCode.Escape);
		} else if (words [0] != "") {
			Do (words [0], arg);
		}
		// Frame returns true when it swapped scenes; the second frame gives the new scene's
		// scripts their Start and first Update before the screen is read.
		if (Host.Frame ())
			Host.Frame ();
		return Show ();
	}

	static void Do (string name, string arg) {
		// The first active script with a matching public method or field takes the press, searched
		// in the order the objects were made.
		foreach (var script in Host.active.SelectMany (o => o.GetComponents<MonoBehaviour> ())) {
			var type = script.GetType ();
			// DeclaredOnly keeps inherited methods such as StartCoroutine from answering; a method
			// wins over a field of the same name.
			var method = type.GetMethod (name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
			var field = type.GetField (name, BindingFlags.Public | BindingFlags.Instance);
			try {
				if (method != null) {
					// Every parameter gets the same argument, converted in the invariant culture:
					// LoadLevel 3 passes the int 3, and a method without parameters ignores the
					// argument.
					method.Invoke (script, method.GetParameters ().Select (p => Convert.ChangeType (arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray ());
					return;
				}
				if (field != null) {
					field.SetValue (script, Convert.ChangeType (arg, field.FieldType, CultureInfo.InvariantCulture));
					return;
				}
			} catch (Exception e) {
				// Reflection wraps a script's exception, so the inner message is printed; the
				// search stops here even though the answering script failed.
				Console.WriteLine (name + ": " + (e.InnerException ?? e).Message);
				return;
			}
		}
		Console.WriteLine ("Nothing on this screen answers to " + name);
	}

	/// <summary>The scene's name, each text on screen, then the dialogs, panels, buttons and cars shown.</summary>
	static string Show () {
		// Objects with none of Text, Image or Collider, such as row containers or the camera, are
		// never listed.
		var screen = new StringBuilder ("[" + Host.scene + "]\n");
		var shown = new List<string> ();
		foreach (var o in Host.active) {
			var text = o.GetComponent<Text> ();
			if (text != null)
				screen.Append ("  " + o.name + ": " + text.text + "\n");
			else if (o.GetComponent<Image> () != null || o.GetComponent<Collider> () != null)
				shown.Add (o.name);
		}
		return screen + "  shown: " + string.Join (", ", shown) + "\n";
	}

	/// <summary>
	/// Builders run before Host goes live, so SetActive here wakes nothing; Host wakes the active
	/// scripts after the builder returns.
	/// </summary>
	static GameObject Make (string name, GameObject parent, bool active = true) {
		var o = new GameObject (name);
		if (parent != null)
			o.transform.parent = parent.transform;
		o.SetActive (active);
		return o;
	}

	/// <summary>A dialog, panel or button: something with an image.</summary>
	static GameObject Panel (string name, GameObject parent, bool active = false) {
		var o = Make (name, parent, active);
		o.AddComponent<Image> ();
		return o;
	}

	static Text Label (string name, GameObject parent, string text = "") {
		var label = Make (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	static GameObject Body (string name, GameObject parent, bool active = true) {
		var car = Make (name, parent, active);
		car.AddComponent<Collider> ();
		return car;
	}

	/// <summary>
	/// Only Car 1 and Spec 1 start active. The tests read back the prices 0, 100 and 200, as Price:
	/// $200 for Car 3.
	/// </summary>
	static void VehicleSelection () {
		var panel = Panel ("Vehicle Panel", null, true);
		var levels = Panel ("Level Panel", null);
		var change = panel.AddComponent<CarChange> ();
		panel.AddComponent<QualitySettingController> ();
		change.levelSelectionPanel = levels;
		change.totalEarningTxt = Label ("Cash", panel);
		change.priceText = Label ("Price", panel, "$0");
		change.vehiclePrice = new int[] { 0, 100, 200 };
		change.vehicleList = new GameObject[3];
		change.Car_Specs = new Transform[3];
		for (int i = 0; i < 3; i++) {
			change.vehicleList [i] = Body ("Car " + (i + 1), panel, i == 0);
			change.Car_Specs [i] = Panel ("Spec " + (i + 1), panel, i == 0).transform;
		}
		change.leftButton = Panel ("Left", panel, true);
		change.rightButton = Panel ("Right", panel, true);
		change.buyBtn = Panel ("Buy", panel);
		change.buyBtn.AddComponent<Button> ();
		change.lockedImage = Panel ("Locked", panel);
		change.unlockDialog = Panel ("Unlock Dialog", panel);
		change.insuficientCash = Panel ("Not Enough Cash Dialog", panel);
		change.freeCashDialog = Panel ("Free Cash Dialog", panel);
		change.quality = Panel ("Quality Dialog", panel);
		change.loading = Panel ("Loading", panel);

		var selection = levels.AddComponent<LevelSelection> ();
		selection.vehicleSelectionPanel = panel;
		selection.levelTopParent = Make ("Top Row", levels);
		selection.levelBottomParent = Make ("Bottom Row", levels);
		// Levels 1 to 15 go in the top row and 16 to 30 in the bottom row. Each button has a Label
		// child, which is never listed, and an active Lock panel.
		for (int i = 1; i <= 30; i++) {
			var button = Panel ("Level " + i, i <= 15 ? selection.levelTopParent : selection.levelBottomParent, true);
			button.AddComponent<Button> ();
			Make ("Label", button);
			Panel ("Lock " + i, button, true);
		}
		selection.loading = Panel ("Loading", levels);
		selection.loadingText = Label ("Loading Text", selection.loading);
	}

	static void Level () {
		var game = Make ("Game Manager", null).AddComponent<GameManager> ();
		game.levelInfo = new LevelInfo[30];
		game.playerCarInstantiatePointParent = Make ("Spawn Points", null);
		for (int i = 0; i < 30; i++) {
			// Integer division gives one police car for levels 1 to 10, two for 11 to 20 and three
			// for 21 to 30. Spawn point n sits at x = 10 × (n − 1).
			game.levelInfo [i] = new LevelInfo { NumberofPoliceCars = 1 + i / 10, levelTime = 90, hits = 5 };
			Make ("Spawn " + (i + 1), game.playerCarInstantiatePointParent).transform.position = new Vector3 (i * 10, 0, 0);
		}
		game.wayPointContainer = Make ("Waypoints", null);
		game.endingPointParent = Make ("Ending Points", null);
		for (int i = 0; i < 4; i++) {
			Make ("Waypoint " + (i + 1), game.wayPointContainer).transform.position = new Vector3 (i * 20, 0, 100);
			// Ending points start hidden; the level test expects exactly one to be shown.
			Body ("Ending Point " + (i + 1), game.endingPointParent, false).transform.position = new Vector3 (i * 20, 0, 300);
		}
		// Because Prefabs is inactive, its cars are neither listed nor woken. Instantiate's copies
		// have no parent and keep their own active flag, so they wake at once.
		var prefabs = Make ("Prefabs", null, false);
		for (int i = 1; i <= 3; i++)
			game.playerCars.Add (Body ("Car " + i, prefabs).transform);
		var police = Body ("Police Car", prefabs);
		police.AddComponent<RCC_AICarController> ();
		game.policeVehicles.Add (police.transform);
		game.timeText = Label ("Time", null);
		game.hitText = Label ("Hits", null);
		game.help = Panel ("Help", null);
		game.pauseDialog = Panel ("Pause Dialog", null);
		game.loading = Panel ("Loading", null);
		var camera = Make ("Camera", null);
		camera.transform.position = new Vector3 (0, 10, -100);
		camera.AddComponent<RCC_Camera> ().distance = 12;
		camera.AddComponent<CameraClippnig> ();
	}

	static void Result () {
		var over = Make ("Game Over", null);
		var result = over.AddComponent<GameOver> ();
		over.AddComponent<AudioSource> ();
		result.levelCompleteDialog = Panel ("Level Complete Dialog", null);
		// This inner Panel has no Image, so it is never listed; its labels and its Next button
		// appear only while the dialog is active.
		var inner = Make ("Panel", result.levelCompleteDialog);
		Label ("Coins Text", inner);
		Label ("TimeText", inner);
		Panel ("Next", inner, true).AddComponent<Button> ();
		result.TimeUpDialog = Panel ("Time Up Dialog", null);
		result.levelFailedDialog = Panel ("Level Failed Dialog", null);
		result.rateUsAskingDialog = Panel ("Rate Us Asking Dialog", null);
		result.rateUsOriginalDialog = Panel ("Rate Us Dialog", null);
		result.loading = Panel ("Loading", null);
		// PlayOneShot prints the clip's name, which the tests match, as in Plays Level Complete.
		result.levelComplete = new AudioClip { name = "Level Complete" };
		result.levelFailed = new AudioClip { name = "Level Failed" };
		result.click = new AudioClip { name = "Click" };
	}
}
