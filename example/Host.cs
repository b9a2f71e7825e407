// The start: does the Unity player's part for the league screens through the engine stand-in. It builds each
// level's objects and scripts, takes a player's commands from standard input, runs the frames and prints what
// changed on the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Host {
	static readonly Vector3 button = new Vector3(.23f, .23f, .23f);

	static Host() { Engine.build = Build; }

	public static void Main() {
		Run("level start");
		for (string line; (line = Console.ReadLine()) != null; ) {
			try {
				Run(line);
			} catch (Exception e) {
				Console.WriteLine((e.InnerException ?? e).Message);
			}
		}
	}

	// a level's objects, by the names that its scripts find, and its scripts; other levels are the rest of the game
	static void Build(string level) {
		switch (level) {
		case "start":
			Put("1", 0, .5f, -5);
			new vertion();
			new sendSerial();
			break;
		case "submit":
			Layout("warning reg_succs email_name inter name email", "reg", "signin");
			new send();
			break;
		case "sendScore":
			Layout("warning senfe ScnortRe RenotSc notReSc ReSc name inter", "send", "signout");
			Put("back", 0, -1, -7.661197f).transform.localScale = button;
			new sendScore();
			break;
		}
	}

	// messages wait where the scripts park them when hidden; buttons stand at visible places
	static void Layout(string messages, string left, string right) {
		foreach (string name in messages.Split(' ')) Put(name, -1.955184f, .9401388f, -7.624856f);
		Put(left, -.5f, -.5f, -7.624856f).transform.localScale = button;
		Put(right, .5f, -.5f, -7.624856f).transform.localScale = button;
		Put("Cube", 0, -1.5f, -7.624856f);
		Put("Loading", 0, 0, -5);
		Put("top", 0, 2, -5);
		Put("down", 0, -2, -5);
	}

	static GameObject Put(string name, float x, float y, float z) => new GameObject(name) { transform = { position = new Vector3(x, y, z) } };

	public static void Run(string command) {
		string[] word = command.Split(' ', 3);
		List<string> before = Shown();
		switch (word[0]) {
		case "level":
			Engine.Load(word[1]);
			break;
		case "score":
			PlayerPrefs.SetInt("currentScore", int.Parse(word[1]));
			break;
		case "type":
			GUI.typed[int.Parse(word[1])] = word[2];
			Engine.Frame();
			break;
		case "tap":
			Vector3 at = GameObject.Find(word[1]).transform.position;
			Press(TouchPhase.Began, at);
			Show(before);
			before = Shown();
			Press(TouchPhase.Ended, at);
			break;
		case "escape":
			Input.keys.Add(KeyCode.Escape);
			Engine.Frame();
			break;
		case "wait":
			for (int i = 0; i < float.Parse(word[1], CultureInfo.InvariantCulture) * 60; i++) Engine.Frame();
			break;
		default:
			Console.WriteLine("commands: level NAME, score N, type N TEXT, tap NAME, escape, wait S");
			return;
		}
		// then frames until every request has been answered and handled
		Engine.Frame();
		while (Engine.Busy) {
			Thread.Sleep(10);
			Engine.Frame();
		}
		Show(before);
	}

	static void Press(TouchPhase phase, Vector3 at) {
		Input.touches = new[] { new Touch { phase = phase, position = at } };
		Engine.Frame();
	}

	// what the screen shows: the level, each object's place, scale and colour, and what the frame drew
	static List<string> Shown() {
		List<string> shown = Engine.objects.Select(o => $"{o.name} {o.transform.position} scale {o.transform.localScale.x} {o.renderer.material.color}").ToList();
		shown.Add("level " + Application.loadedLevelName);
		shown.Add("drawn: " + string.Join(" ", GUI.drawn));
		return shown;
	}

	static void Show(List<string> before) {
		foreach (string line in Shown().Except(before)) Console.WriteLine(line);
	}
}
