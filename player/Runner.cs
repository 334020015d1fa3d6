/*
 * Drives the game from typed text and reports on it. The constructor resets the Engine, sets its
 * prefs path, builds the scenes and loads "Start". Execute turns each command line into one of
 * several actions: a touch gesture made of single-finger frames, a key press, a timed run, a pause
 * or resume, or a printed snapshot from Show. Clickable and Show use the same IsGuiButton and
 * OnScreen checks, so a name Show lists as clickable is one Click can find unless it carries a
 * store or popup component. Execute returns false once Engine.HasQuit is set.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

//Turns typed commands into touches, keys and frames, and prints what the screen shows
public class Runner
{
	public Runner(string prefsPath)
	{
		Engine.Reset();
		Engine.PrefsPath = prefsPath;
		Scenes.Build();
		Engine.LoadScene("Start");
	}

	static float F(string s)
	{
		// Invariant culture makes "0.5" parse the same under any locale; text that is not a number
		// throws FormatException, which Execute catches.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	//one frame with the first finger at pos in that phase
	static void Frame(Vector2 pos, TouchPhase phase)
	{
		Engine.SetTouches(new Touch { fingerId = 0, position = pos, phase = phase, tapCount = 1 });
		Engine.Step();
	}

	//a touch that begins at a, moves (or stays) to b over the time, then ends
	public static void Gesture(Vector2 a, Vector2 b, float seconds, TouchPhase phase)
	{
		Frame(a, TouchPhase.Began);
		// A zero-second gesture gives frames = 0, so the loop is skipped and only the Began and
		// Ended frames run. A negative time does the same. As an example, a 0.2 s swipe at a 0.02
		// s frame time gives 10 middle frames.
		int frames = Mathf.RoundToInt(seconds / Engine.FrameTime);
		for (int i = 1; i <= frames && !Engine.HasQuit; i++)
		{
			// The fraction reaches exactly 1 at i == frames, so the last middle frame is already
			// at b.
			Frame(a + (b - a) * ((float)i / frames), phase);
		}
		Frame(b, TouchPhase.Ended);
		// Called with no touches so that later steps see no finger down.
		Engine.SetTouches();
	}

	//false once the game has quit
	public bool Execute(string line)
	{
		int hash = line.IndexOf('#');
		// Everything from '#' on is dropped. The null separator splits on any whitespace, and
		// empty entries are removed, so a blank or comment-only line yields no words.
		string[] w = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Empty lines, and any line after the game has quit, do nothing and only report whether
		// the game still runs.
		if (w.Length == 0 || Engine.HasQuit)
		{
			return !Engine.HasQuit;
		}
		Engine.Log("> " + string.Join(" ", w));
		try
		{
			switch (w[0])
			{
				case "tap":
					// A tap begins and ends at the same point with no frames in between.
					Gesture(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[1]), F(w[2])), 0f, TouchPhase.Moved);
					break;
				case "swipe":
				case "drag":
					// Swipe and drag follow the same path; swipe takes 0.2 s and drag takes 1.5 s.
					Gesture(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])), w[0] == "swipe" ? 0.2f : 1.5f, TouchPhase.Moved);
					break;
				case "hold":
					Gesture(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[1]), F(w[2])), F(w[3]), TouchPhase.Stationary);
					break;
				case "click":
					Vector3 p;
					if (Clickable(w[1], out p))
					{
						Gesture(p, p, 0f, TouchPhase.Moved);
					}
					else
					{
						Engine.Log("nothing to click named " + w[1]);
					}
					break;
				case "key":
					// Any key name other than "escape" presses Return.
					Engine.PressKey(w[1] == "escape" ? KeyCode.Escape : KeyCode.Return);
					Engine.Step();
					break;
				case "wait":
					Engine.Run(F(w[1]));
					break;
				case "pause":
				case "resume":
					Engine.Pause(w[0] == "pause");
					Engine.Step();
					break;
				case "show":
					Engine.Log(Show());
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Engine.Log("unknown command " + w[0]);
					break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
		{
			// Only a missing argument (IndexOutOfRangeException) or a bad number (FormatException)
			// lands here; any other exception leaves Execute.
			Engine.Log("bad command: " + line);
		}
		return !Engine.HasQuit;
	}

	static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	static string Pos(Vector3 p)
	{
		return "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")";
	}

	static bool OnScreen(Vector3 p)
	{
		return p.x >= 0 && p.x <= Engine.ScreenWidth && p.y >= 0 && p.y <= Engine.ScreenHeight;
	}

	//an active GUI object with an enabled collider, and its screen position
	static bool IsGuiButton(Collider c, out Vector3 pos)
	{
		pos = Vector3.zero;
		// A collider counts as a button only if it is enabled, active, on the GUI layer, and a GUI
		// camera exists to project it.
		if (!c.enabled || !c.gameObject.activeInHierarchy || c.gameObject.layer != Scenes.LayerGui || UICamera.currentCamera == null)
		{
			return false;
		}
		pos = UICamera.currentCamera.WorldToScreenPoint(c.transform.position);
		return true;
	}

	//screen position of the first GUI button of that name, when it is on screen
	static bool Clickable(string name, out Vector3 pos)
	{
		pos = Vector3.zero;
		// Only the first matching button of that name is tried. If it is off screen, the result is
		// false even when another button of the same name is on screen.
		Collider c = Engine.Live<Collider>().Find(col => col.name == name && IsGuiButton(col, out _));
		return c != null && IsGuiButton(c, out pos) && OnScreen(pos);
	}

	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " scene " + Engine.LoadedScene);
		Camera gui = UICamera.currentCamera;
		foreach (UIWidget w in Engine.Live<UIWidget>())
		{
			if ((w is UILabel || w is UISprite) && w.enabled && w.gameObject.activeInHierarchy && gui != null && OnScreen(gui.WorldToScreenPoint(w.transform.position)))
			{
				sb.AppendLine(w is UILabel ? "label " + w.name + ": " + ((UILabel)w).text : "sprite " + w.name + ": " + ((UISprite)w).spriteName);
			}
		}
		BriefingController brief = Find<BriefingController>();
		if (brief != null)
		{
			// Reports the first briefing panel that is active in the hierarchy.
			GameObject panel = Array.Find(brief.brifings, b => b != null && b.activeInHierarchy);
			sb.AppendLine("briefing " + (panel != null ? panel.name : "none"));
		}
		StringBuilder clicks = new StringBuilder("clickable");
		foreach (Collider c in Engine.Live<Collider>())
		{
			Vector3 p;
			// Buttons that carry a StoreController or GuiPopupWindow are left out of the list.
			if (IsGuiButton(c, out p) && OnScreen(p) && c.GetComponent<StoreController>() == null && c.GetComponent<GuiPopupWindow>() == null)
			{
				clicks.Append(" " + c.name + " " + Pos(p));
			}
		}
		sb.AppendLine(clicks.ToString());
		Character ch = Find<Character>();
		if (ch != null)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(ch.pelvis.position);
			CharacterAnimation anim = ch.GetComponent<CharacterAnimation>();
			AnimationClip[] clips = { ch.idleAnim, ch.leftHitAnim, ch.rightHitAnim };
			AnimationClip playing = Array.Find(clips, c => ch.animation.IsPlaying(c.name));
			// The idle and hit clips are checked first, then the random clips; null entries are
			// skipped in the loop and end lists.
			playing = playing ?? Array.Find(anim.rndClips, c => ch.animation.IsPlaying(c.name)) ?? Array.Find(anim.rndLoopClips, c => c != null && ch.animation.IsPlaying(c.name)) ?? Array.Find(anim.rndEndClips, c => c != null && ch.animation.IsPlaying(c.name));
			sb.AppendLine("playing " + (playing != null ? playing.name : "none"));
			sb.AppendLine("character " + ch.charState + " " + ch.charAnimStae + " strength " + Mathf.RoundToInt(ch.percentStrength) + "% stuck " + ch.stuckWeapons.Count + " at " + Pos(p));
		}
		WeaponController wc = Find<WeaponController>();
		if (wc != null && wc.GetCurrentWeapon() != null)
		{
			sb.AppendLine("weapon " + wc.GetCurrentWeaponName() + " " + wc.GetCurrentWeapon().type);
		}
		StoreController store = Find<StoreController>();
		if (store != null)
		{
			sb.AppendLine("store " + (store.IsHideStore ? "hidden" : "shown") + " tabs " + store.firstTabController.currentTab.name + " " + store.weaponTabController.currentTab.name);
		}
		InputController input = Find<InputController>();
		if (input != null && input.guiPopupWindow.gameObject.activeInHierarchy)
		{
			sb.AppendLine("popup " + input.guiPopupWindow.Type);
		}
		AudioSystem audio = Find<AudioSystem>();
		if (audio != null)
		{
			sb.AppendLine("sound " + (audio.IsEnabled ? "on" : "off"));
		}
		Edelweiss.DecalSystem.DS_SkinnedDecals decals = Find<Edelweiss.DecalSystem.DS_SkinnedDecals>();
		if (decals != null)
		{
			Mesh mesh = decals.SkinnedDecalsMeshRenderers[0].SkinnedMeshRenderer.sharedMesh;
			// Each decal is one quad of four vertices, so eight colors with alpha above 0.5 make 2
			// decals. A missing mesh counts as 0.
			int shown = mesh == null ? 0 : Array.FindAll(mesh.colors, col => col.a > 0.5f).Length / 4;
			sb.AppendLine("decals " + shown);
		}
		// Append, not AppendLine, so the snapshot has no trailing newline.
		sb.Append("errors " + Engine.ErrorCount);
		return sb.ToString();
	}
}
