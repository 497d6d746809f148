/*
 * Builds the scene the game's scripts expect and returns its GameState. Load points the save
 * folder, opens the engine's load, creates the core objects and wires them into GameState's
 * fields. It then makes one inactive screen under the canvas for each GameObject field of GameUI
 * whose name starts with UI, adding the game script of the same name where one exists. FillAll
 * then gives every still-empty reference field a blank object. Prefabs are registered with
 * Resources, and one frame runs after the load closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the saved Unity scene would hold it, and the prefabs the
/// scripts load. No art: every model, sprite and clip is a blank placeholder.
/// </summary>
public static class Scene
{
	static readonly Assembly game = typeof(GameState).Assembly;

	public static GameState Load(string saveFolder)
	{
		Engine.Reset();
		// Set before any script is added, so GameState.Awake copies the save folder into its own
		// path.
		Application.persistentDataPath = Path.GetFullPath(saveFolder);
		Directory.CreateDirectory(Application.persistentDataPath);
		Engine.BeginLoad();

		GameObject stateObject = new GameObject("GameState");
		GameState state = stateObject.AddComponent<GameState>();
		state.mixController = stateObject.AddComponent<AudioMixController>();

		state.mainCamera = new GameObject("MainCamera");
		state.mainCamera.AddComponent<Camera>();
		state.mainCamera.AddComponent<MainCamera>();
		state.mainCamera.AddComponent<OnPrePostRender>();

		state.ball = new GameObject("Ball") { tag = "Ball" };
		state.ball.AddComponent<Ball>().body = Child(state.ball, "Body");
		state.ball.AddComponent<Rigidbody>();
		state.ball.AddComponent<SphereCollider>();
		state.floor = new GameObject("Floor");
		state.floor.SetActive(false);
		state.mainMenuScene = new GameObject("MainMenuScene");
		state.mainMenuScene.SetActive(false);

		GameObject uiCamera = new GameObject("UICamera");
		uiCamera.AddComponent<Camera>();
		GameObject canvas = new GameObject("Canvas");
		canvas.AddComponent<CanvasScaler>();
		uiCamera.AddComponent<UICameraScript>().UICanvas = canvas;

		SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
		// Each AudioClip field of SoundManager gets an empty clip named after the field.
		foreach (FieldInfo f in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			f.SetValue(sound, new AudioClip { name = f.Name });
		new GameObject("TrackManager").AddComponent<TrackManager>();

		GameUI ui = new GameObject("GameUI").AddComponent<GameUI>();
		state.gameUI = ui;
		foreach (FieldInfo f in typeof(GameUI).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.StartsWith("UI")))
		{
			GameObject screen = Child(canvas, f.Name);
			Type script = game.GetType(f.Name);
			if (script != null && typeof(MonoBehaviour).IsAssignableFrom(script))
				screen.AddComponent(script);
			screen.SetActive(false);
			f.SetValue(ui, screen);
		}
		ui.UIFadePanel.AddComponent<Image>();
		// The UIMap component here is the script that the screen loop above added to the object
		// named UIMap.
		ui.UIMap.GetComponent<UIMap>().map = new GameObject("Map");
		Child(ui.UITournament, "LeaderboardLine").AddComponent<LeaderboardLine>();

		var prefabs = new Dictionary<string, GameObject>();
		prefabs["CostumeButton"] = Prefab("CostumeButton", typeof(CostumeButton));
		GameObject slot = prefabs["TrackSlot"] = Prefab("TrackSlot", typeof(Image), typeof(TrackSlotScript));
		TrackSlotScript slotScript = slot.GetComponent<TrackSlotScript>();
		slotScript.myLevelColor = new Color(0.3f, 0.8f, 0.3f);
		slotScript.liveLevelColor = new Color(1f, 0.6f, 0.1f);
		slotScript.downloadedLevelColor = new Color(0.2f, 0.5f, 1f);
		prefabs["TrackPieceButton"] = Prefab("TrackPieceButton", typeof(TrackPieceButton));
		for (int i = 1; i <= 3; i++) prefabs["Chest0" + i] = Prefab("Chest0" + i, typeof(Chest));
		prefabs["Coin"] = Prefab("Coin", typeof(SphereCollider), typeof(Coin));
		prefabs["Ice"] = Prefab("Ice", typeof(Ice));
		prefabs["CardboardBox"] = Prefab("CardboardBox", typeof(Rigidbody), typeof(BoxCollider), typeof(CardboardBox));
		prefabs["Start"] = Prefab("Start");
		// Tile01 is the tile of the final hole.
		prefabs["Tile01"] = Prefab("Tile01", typeof(BoxCollider), typeof(HoleCollider));

		FillAll();
		// okButton is filled only by FillAll, so this step must come after it.
		ui.UIDialogue.GetComponent<UIDialogue>().okButton.AddComponent<ButtonSquash>();
		// Keys are prefabsPath plus the name, so Coin is stored as "Prefabs/Coin".
		foreach (KeyValuePair<string, GameObject> p in prefabs) Resources.Add(GameState.prefabsPath + p.Key, p.Value);

		Engine.EndLoad();
		Engine.Frame();
		return state;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = new GameObject(name);
		foreach (Type t in components) prefab.AddComponent(t);
		return prefab;
	}

	/// <summary>
	/// Every inspector field that was left empty gets a blank object with the components the
	/// scripts ask it for; arrays get three entries.
	/// </summary>
	static void FillAll()
	{
		var done = new HashSet<Component>();
		while (true)
		{
			// The loop repeats until a pass finds no unvisited script. This is needed because
			// Blank can add scripts, such as RotateScript or the field's own type, whose empty
			// fields need filling too.
			List<MonoBehaviour> todo = Engine.SceneComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(c => !done.Contains(c)).ToList();
			if (todo.Count == 0) return;
			foreach (MonoBehaviour c in todo)
			{
				done.Add(c);
				// Only null public instance fields declared in the game assembly are filled;
				// value-type fields such as a single Color are never null and keep their values.
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType.Assembly == game && f.GetValue(c) == null))
				{
					Type type = f.FieldType;
					if (type.IsArray)
					{
						// Arrays get three elements named after the field with 0, 1 or 2 appended,
						// and each index is passed on to Blank.
						Array array = Array.CreateInstance(type.GetElementType(), 3);
						for (int i = 0; i < 3; i++) array.SetValue(Blank(c, type.GetElementType(), f.Name + i, i), i);
						f.SetValue(c, array);
					}
					else
						f.SetValue(c, Blank(c, type, f.Name, 0));
				}
			}
		}
	}

	static object Blank(Component owner, Type type, string name, int index)
	{
		// Indexes 0, 1 and 2 give gray levels 0, 0.5 and 1.
		if (type == typeof(Color)) return new Color(index / 2f, index / 2f, index / 2f);
		if (type == typeof(Material) || type == typeof(Sprite) || type == typeof(AudioClip))
		{
			var asset = (UnityEngine.Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
		// Any other type gives null, leaving the field empty.
		if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;

		// Every blank object carries an Image and a MeshRenderer, so Image and MeshRenderer fields
		// reuse these through GetComponent.
		GameObject blank = Child(owner.gameObject, name);
		blank.AddComponent<Image>();
		blank.AddComponent<MeshRenderer>();
		// A field named iceCollider gets a BoxCollider, and one named model gets a RotateScript.
		if (name == "iceCollider") blank.AddComponent<BoxCollider>();
		if (name == "model") blank.AddComponent<RotateScript>();
		if (type == typeof(GameObject)) return blank;
		if (typeof(Transform).IsAssignableFrom(type)) return blank.transform;
		return blank.GetComponent(type) ?? blank.AddComponent(type);
	}
}
