/*
 * Turns one typed line into an action on the running game and a text answer. Run splits the line
 * into words and dispatches on the first. Commands that name a script go through Target, which
 * resolves "Type" or "Type[N]" to a type and a scene instance, and then reach members by
 * reflection. Convert turns text arguments into typed values, and Describe reports results only as
 * a player could read them. Commands that change input or the screen run one engine frame before
 * answering. Every failure comes back as an "error:" answer instead of escaping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The typed commands of the host: each line does what the engine or a player would do, and the
/// answer says what happened. "Type" names a script; "Type[N]" its N-th instance, active first.
/// </summary>
public static class Commands
{
	public const string Help = @"commands:
  call Type.Method args...   tap a button wired to that method, or call it (enums by name)
  set Type.field[.member] value
  show Type                  texts, active objects and plain values of a script
  state                      the game state and the screens on show
  wait SECONDS | frames N    let time pass (1/60 s a frame)
  mouse down|hold|up X Y     the pointer, in pixels, for one frame
  screen W H [Orientation]   change the screen and run a frame
  trigger enter|exit Type    the ball meets a trigger on the course
  collide Type               the ball hits an obstacle
  quit";

	/// <summary>
	/// Searched first, by full type name, when a command names a script; if that fails, types in
	/// the engine's assembly are matched by simple name.
	/// </summary>
	static readonly Assembly game = typeof(GameState).Assembly;

	public static string Run(string line)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return string.Empty;
		try
		{
			switch (w[0])
			{
				case "call": return Call(w[1], w.Skip(2).ToArray());
				case "set": return Set(w[1], string.Join(" ", w.Skip(2)));
				case "show": return Show(w[1]);
				case "state": return State();
				// Seconds become frames at 60 a second, rounded: wait 0.5 gives 30 frames, and
				// wait 0.01 gives 0.6, rounded to 1.
				case "wait": return Frames((int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * 60f));
				case "frames": return Frames(int.Parse(w[1]));
				case "mouse":
					Input.SetMouse(w[1], float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture));
					Engine.Frame();
					return "mouse " + w[1] + " at " + w[2] + " " + w[3];
				case "screen":
					Screen.SetResolution(int.Parse(w[1]), int.Parse(w[2]), true);
					if (w.Length > 3) Screen.orientation = (ScreenOrientation)Enum.Parse(typeof(ScreenOrientation), w[3], true);
					// This frame lets the game react to the new size before the answer reports the
					// size, the orientation and GameState.screenScale.
					Engine.Frame();
					return "screen " + Screen.width + "x" + Screen.height + " " + Screen.orientation + ", scale " + GameState.screenScale;
				case "trigger": return Touch(w[2], w[1] == "exit" ? "OnTriggerExit" : "OnTriggerEnter", false);
				case "collide": return Touch(w[1], "OnCollisionEnter", true);
				case "help": return Help;
				default: return "unknown command; type help";
			}
		}
		catch (Exception e) when (!(e is OutOfMemoryException))
		{
			// A method called by reflection that throws arrives wrapped in
			// TargetInvocationException, so the inner exception's message is the one shown.
			return "error: " + (e is TargetInvocationException t ? t.InnerException : e).Message;
		}
	}

	static string Frames(int count)
	{
		Engine.Frames(count);
		return "ran " + count + " frames";
	}

	/// <summary>The script's type and the instance that "Type" or "Type[N]" names; null for a static class.</summary>
	static object Target(string spec, out Type type)
	{
		// For "Coin[2]" the index is 2 and spec becomes "Coin"; without brackets the index stays
		// 0.
		int index = 0, bracket = spec.IndexOf('[');
		if (bracket >= 0)
		{
			index = int.Parse(spec.Substring(bracket + 1, spec.IndexOf(']') - bracket - 1));
			spec = spec.Substring(0, bracket);
		}
		type = game.GetType(spec) ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == spec) ?? throw new ArgumentException("no type " + spec);
		if (!typeof(Component).IsAssignableFrom(type)) return null;
		List<Component> all = Engine.SceneComponents(type).ToList();
		// Active objects come first and inactive ones after, each group in the order
		// SceneComponents gives, so [0] is the first active instance when there is one.
		List<Component> ordered = all.Where(c => c.gameObject.activeInHierarchy).Concat(all.Where(c => !c.gameObject.activeInHierarchy)).ToList();
		if (index >= ordered.Count) throw new ArgumentException("no " + spec + "[" + index + "] in the scene");
		return ordered[index];
	}

	static string Call(string spec, string[] args)
	{
		int dot = spec.LastIndexOf('.');
		if (dot < 0) throw new ArgumentException("call takes Type.Method");
		object target = Target(spec.Substring(0, dot), out Type type);
		string name = spec.Substring(dot + 1);
		// The first public method with this name that fits the argument count wins: its required
		// parameters must not outnumber the arguments, and its total parameters must not fall
		// short of them.
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
			?? throw new ArgumentException("no " + name + " with " + args.Length + " arguments");
		ParameterInfo[] ps = method.GetParameters();
		// Arguments fill parameters left to right; any parameter past the typed ones gets its
		// declared default value.
		object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		object result = method.Invoke(method.IsStatic ? null : target, values);
		// An iterator result is started as a coroutine on the instance, so it advances as later
		// frames run.
		if (result is IEnumerator routine && target is MonoBehaviour mb)
		{
			mb.StartCoroutine(routine);
			return "called " + spec + " (a coroutine)";
		}
		return "called " + spec + (method.ReturnType == typeof(void) ? string.Empty : ": " + Describe(result));
	}

	static string Set(string path, string value)
	{
		// For "Ball.body.name", Target finds the Ball, body is read from it, and name is set on
		// that object.
		string[] parts = path.Split('.');
		object target = Target(parts[0], out Type type);
		for (int i = 1; i < parts.Length; i++)
		{
			FieldInfo f = type.GetField(parts[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			PropertyInfo p = f == null ? type.GetProperty(parts[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static) : null;
			if (f == null && p == null) throw new ArgumentException("no member " + parts[i]);
			Type memberType = f?.FieldType ?? p.PropertyType;
			if (i == parts.Length - 1)
			{
				object v = Convert(value, memberType);
				if (f != null) f.SetValue(f.IsStatic ? null : target, v); else p.SetValue(target, v);
				return "set " + path + " = " + Describe(v);
			}
			// An intermediate member is read, and the lookup continues on the runtime type of the
			// value found, or on the declared type when the value is null.
			target = f != null ? f.GetValue(f.IsStatic ? null : target) : p.GetValue(target);
			type = target?.GetType() ?? memberType;
		}
		return string.Empty;
	}

	static object Convert(string text, Type type)
	{
		if (type == typeof(string)) return text;
		if (type.IsEnum) return Enum.Parse(type, text, true);
		if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
		// The invariant culture makes "1.5" parse the same way whatever the machine's locale.
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static string Show(string spec)
	{
		object target = Target(spec, out Type type);
		var text = new StringBuilder(spec + (target is Component c ? (c.gameObject.activeInHierarchy ? " (active)" : " (inactive)") : string.Empty));
		// DeclaredOnly stops inherited fields from appearing twice as the loop below walks up the
		// bases; instance fields are read only when there is an instance.
		BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly | (target == null ? 0 : BindingFlags.Instance);
		// The loop climbs from the script's type while its bases are in the same assembly and
		// stops before MonoBehaviour, so engine base fields are left out.
		for (Type t = type; t != null && t.Assembly == type.Assembly && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(flags))
			{
				string value = Describe(f.GetValue(f.IsStatic ? null : target));
				if (value != null) text.Append("\n  " + f.Name + ": " + value);
			}
		return text.ToString();
	}

	/// <summary>A value as a player would read it: texts, whether objects show, plain values; null for the rest.</summary>
	static string Describe(object value)
	{
		// Cases are tried top to bottom. Floats are caught before IFormattable, so they get at
		// most three decimals: 2.5f gives "2.5" and 1.23456f gives "1.235".
		switch (value)
		{
			case null: return "null";
			case TMP_Text t: return "\"" + t.text + "\"" + (t.gameObject.activeInHierarchy ? string.Empty : " (hidden)");
			case TMP_InputField input: return "\"" + input.text + "\"";
			case GameObject go:
				MeshRenderer renderer = go.GetComponent<MeshRenderer>();
				return (go.activeSelf ? "on" : "off") + (renderer != null && renderer.material != null ? " " + renderer.material.name : string.Empty);
			case Image image: return (image.enabled ? "shown" : "hidden") + " fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + (image.sprite != null ? " " + image.sprite.name : string.Empty);
			case string s: return "\"" + s + "\"";
			case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
			case IFormattable _: return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			case bool b: return b ? "true" : "false";
			// Empty arrays, and arrays whose first element is a Material or Sprite, fall to the
			// default. If Describe cannot render any one element, the whole array is dropped.
			case Array array when array.Length > 0 && !(array.GetValue(0) is Material) && !(array.GetValue(0) is Sprite):
				string[] items = array.Cast<object>().Select(Describe).ToArray();
				return items.All(i => i != null) ? "[" + string.Join(", ", items) + "]" : null;
			default: return null;
		}
	}

	static string State()
	{
		// Each GameObject field of GameUI whose object is switched on is listed by its field name.
		var screens = typeof(GameUI).GetFields().Where(f => f.FieldType == typeof(GameObject))
			.Where(f => ((GameObject)f.GetValue(GameState.Instance.gameUI)).activeSelf).Select(f => f.Name);
		return "state: " + GameState.currentGameState + "; showing: " + string.Join(", ", screens);
	}

	/// <summary>The physics engine's messages: each side gets the other's collider.</summary>
	static string Touch(string spec, string message, bool collision)
	{
		var target = (Component)Target(spec, out Type type);
		Collider own = target.GetComponentsInChildren<Collider>(true).FirstOrDefault();
		Collider ball = GameState.Instance.ball.GetComponent<Collider>();
		var contact = new ContactPoint { point = target.transform.position };
		// Trigger messages carry the other collider itself. Collision messages carry a Collision
		// built from that collider and one contact at the target's position. The target gets its
		// message before the ball.
		target.gameObject.SendMessage(message, collision ? new Collision(ball, contact) : (object)ball);
		GameState.Instance.ball.SendMessage(message, collision ? new Collision(own, contact) : (object)own);
		return message + ": " + spec + " and the ball";
	}
}
