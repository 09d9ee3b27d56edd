// The host's part, which the Unity player and the scene file do in the real program: builds the scene in code, runs
// frames of 1/60 s and takes one line per action from standard input, as the scene's buttons and the pointer give them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Instance fields of any access, so Build's field scan and Set reach private [SerializeField]
	/// fields as well as public ones.
	/// </summary>
	const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// Set by Build from the controller's uiCamera field; every pointer event is projected through
	/// it, so Press, Tap and Drag need Build to have run first.
	/// </summary>
	static Camera uiCamera;

	public static void Main(string[] args)
	{
		// Build comes first because its Engine.Clear puts the platform and the permission answer
		// back to their defaults, which would undo the arguments below.
		Build();
		// Optional: the platform, and the answer to the camera permission dialog (allow or deny).
		if (args.Length > 0)
			Application.platform = Enum.Parse<RuntimePlatform>(args[0]);
		// Only the exact word allow grants the permission; any other second argument, or none,
		// denies it.
		Application.webCamAnswer = args.Length > 1 && args[1] == "allow";
		Console.WriteLine("Scene built. One action a line: Object.Method [arg], tap Object, drag Object dx dy, drag dx dy, pan dx dy, scroll d, wait s.");
		// The first pass waits no time itself, but Run still ends with Wait(1), so Start and 60
		// frames of updates run and their changes print before any line is read.
		string line = "wait 0";
		do
		{
			Dictionary<GameObject, string[]> before = Engine.objects.ToDictionary(gameObject => gameObject, Describe);
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				// Reflection wraps an exception thrown inside an invoked method, so the inner one
				// carries the script's own message; an unknown name, a missing word or an
				// unparsable number also ends here, and changes made by frames that ran before the
				// failure still print below.
				Console.WriteLine($"Cannot read '{line}': {(e.InnerException ?? e).Message}");
			}
			foreach (GameObject gameObject in Engine.objects)
			{
				// An object created by the action has no snapshot, so the empty array makes every
				// part count as changed and the object prints in full.
				string[] was = before.GetValueOrDefault(gameObject, new string[0]);
				// Parts are compared by position, so Describe must keep a fixed order; a part past
				// the old length always counts as changed.
				string[] changed = Describe(gameObject).Where((part, i) => i >= was.Length || was[i] != part).ToArray();
				if (changed.Length > 0)
					Console.WriteLine(gameObject.name + ": " + string.Join(", ", changed));
			}
		}
		while ((line = Console.ReadLine()) != null);
	}

	/// <summary>
	/// Gives the shown state, world position, world rotation as Euler angles and local scale, then
	/// one entry for each Graphic, Button and Camera in component order.
	/// </summary>
	static string[] Describe(GameObject gameObject)
	{
		Transform transform = gameObject.transform;
		List<string> parts = new List<string> { gameObject.activeSelf ? "shown" : "hidden", "position " + transform.position, "rotation " + transform.eulerAngles, "scale " + transform.localScale };
		parts.AddRange(gameObject.GetComponents<Graphic>().Select(graphic => graphic.GetType().Name + " colour " + graphic.color));
		parts.AddRange(gameObject.GetComponents<Button>().Select(button => "interactable " + button.interactable));
		parts.AddRange(gameObject.GetComponents<Camera>().Select(camera => "rect " + camera.rect));
		return parts.ToArray();
	}

	/// <summary>
	/// Runs one typed line, then a second of frames.
	/// </summary>
	public static void Run(string line)
	{
		// Runs of spaces give no empty words; an empty line gives no words, so words[0] throws and
		// Main reports it.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
		switch (words[0])
		{
			case "tap":
				Tap(Find(words[1]));
				break;
			// A drag with an object name has four words; drag dx dy has three and falls through to
			// the mouse drag.
			case "drag" when words.Length == 4:
				Drag(Find(words[1]), Number(2), Number(3));
				break;
			case "drag":
			case "pan":
				MouseDrag(words[0] == "drag" ? 0 : 1, Number(1), Number(2));
				break;
			case "scroll":
				Input.scrollWheel = Number(1);
				// Frame clears scrollWheel at its end, so only this one frame sees the wheel step.
				Engine.Frame();
				break;
			case "wait":
				Wait(Number(1));
				break;
			default:
				// Anything else is Object.Method with arguments: the first public method, over the
				// object's components in the order added, whose name matches and whose parameter
				// count equals the argument count is called; a word with no dot makes call[1]
				// throw.
				string[] call = words[0].Split('.');
				(Component target, MethodInfo method) = Find(call[0]).GetComponents<Component>()
					.SelectMany(component => component.GetType().GetMethods(), (component, method) => (component, method))
					.First(pair => pair.method.Name == call[1] && pair.method.GetParameters().Length == words.Length - 1);
				// Each argument string is converted to its parameter's type with
				// Convert.ChangeType, so types such as int, float, bool and string work.
				method.Invoke(target, method.GetParameters().Select((parameter, i) => Convert.ChangeType(words[i + 1], parameter.ParameterType, CultureInfo.InvariantCulture)).ToArray());
				break;
		}
		// Each action is followed by a second of frames, so eased motion shorter than that has
		// finished before changes are printed.
		Wait(1);
	}

	public static void Wait(float seconds)
	{
		// Seconds round to whole frames: 0.5 gives 30, 0.01 gives 1 (0.6 rounds up), 0 gives none.
		for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
			Engine.Frame();
	}

	/// <summary>
	/// Throws for an unknown name; of two objects with one name, the one created first is found.
	/// </summary>
	public static GameObject Find(string name) => Engine.objects.First(gameObject => gameObject.name == name);

	/// <summary>
	/// An object without a UIInteractivePanel makes GetComponent give null, and the call throws.
	/// </summary>
	static void Point(GameObject panel, POINTER_INFO.INPUT_EVENT evt) =>
		panel.GetComponent<UIInteractivePanel>().OnInput(new POINTER_INFO { evt = evt, screenPosition = Input.mousePosition, camera = uiCamera });

	static void Press(GameObject panel)
	{
		// Puts the pointer on the panel's projected position so the press grabs it there.
		Input.mousePosition = uiCamera.WorldToScreenPoint(panel.transform.position);
		Point(panel, POINTER_INFO.INPUT_EVENT.PRESS);
		// One frame passes after the press, so behaviours see the pressed state before the tap or
		// drag.
		Engine.Frame();
	}

	/// <summary>
	/// The pointer pressed on a UI panel and released there.
	/// </summary>
	public static void Tap(GameObject panel)
	{
		Press(panel);
		Point(panel, POINTER_INFO.INPUT_EVENT.TAP);
	}

	/// <summary>
	/// The pointer pressed on a UI panel, moved dx, dy pixels over ten frames, then released.
	/// </summary>
	public static void Drag(GameObject panel, float dx, float dy)
	{
		Press(panel);
		for (int step = 0; step < 10; step++)
		{
			// Ten equal steps: drag 200 0 moves the pointer 20 pixels a frame, with a DRAG event
			// each, and it stays 200 pixels right of the press afterwards.
			Input.mousePosition += new Vector3(dx / 10, dy / 10);
			Point(panel, POINTER_INFO.INPUT_EVENT.DRAG);
			Engine.Frame();
		}
		Point(panel, POINTER_INFO.INPUT_EVENT.RELEASE);
	}

	/// <summary>
	/// A mouse button held over the 3D view while the mouse moves dx, dy pixels over ten frames.
	/// </summary>
	public static void MouseDrag(int button, float dx, float dy)
	{
		// One frame with the button down and the mouse still, then ten frames each moving a tenth
		// of the way; the pointer is not moved back.
		Input.mouseButtons[button] = true;
		Engine.Frame();
		for (int step = 0; step < 10; step++)
		{
			Input.mousePosition += new Vector3(dx / 10, dy / 10);
			Engine.Frame();
		}
		Input.mouseButtons[button] = false;
	}

	/// <summary>
	/// The scene: a GameController with every field the inspector sets filled with objects named after the field,
	/// array and list items numbered, and the components the scripts look up.
	/// </summary>
	public static GameController Build()
	{
		Engine.Clear();
		// Keyed by field name; types Make cannot build give null and are skipped when the
		// controller is filled.
		Dictionary<string, object> fields = typeof(GameController).GetFields(AnyField)
			.Where(field => field.IsPublic || field.IsDefined(typeof(SerializeField)))
			.ToDictionary(field => field.Name, field => Make(field.Name, field.FieldType));
		GameObject Field(string name) => (GameObject)fields[name];

		uiCamera = (Camera)fields["uiCamera"];
		// Under Unity's orthographic rule this size makes one world unit span one screen pixel
		// vertically.
		uiCamera.orthographicSize = Screen.height / 2f;

		Camera freeplayCamera = Field("freeplayCamera").AddComponent<Camera>();
		Field("freeplayCamera").AddComponent<OrbitCameraController>().target = Field("orbitCameraTarget").transform;
		// The AR camera carries its Camera on a child and starts hidden, so the child is inactive
		// in the hierarchy and Frame skips it.
		GameObject arCameraLens = new GameObject("arCameraLens");
		arCameraLens.transform.parent = Field("arCamera").transform;
		arCameraLens.AddComponent<Camera>();
		Field("arCamera").SetActive(false);

		// subMenu is active, so AddComponent runs Awake and OnEnable at once: the panel exists
		// when SlideMenu's run, and the settings below are there only from Start on.
		Field("subMenu").AddComponent<UIInteractivePanel>();
		SlideMenu slideMenu = Field("subMenu").AddComponent<SlideMenu>();
		slideMenu.uiCamera = uiCamera;
		slideMenu.viewportAdjustCameras = new[] { freeplayCamera };
		slideMenu.menuType = SlideMenu.MENU_TYPE.Left;
		slideMenu.slideDistance = 400;
		slideMenu.slideTime = 0.5f;

		Field("viewportsButton").AddComponent<Button>();
		Field("viewportsButton").AddComponent<Image>();

		string[] viewPoints = { "proximityViewPoint", "accelerometerViewPoint", "airGapViewPoint", "partialDischargeViewPoint", "velocityViewPoint", "freeplayViewPoint" };
		// Only the first five viewpoints get these settings: i = 3 sits at (1, 2, -1) and pans, i
		// = 4 at (2, 1, 0) and pans; freeplayViewPoint keeps CameraPoint's defaults.
		for (int i = 0; i < 5; i++)
		{
			CameraPoint point = Field(viewPoints[i]).AddComponent<CameraPoint>();
			point.transform.position = new Vector3(i - 2, 1 + i % 2, i % 3 - 1);
			point.rotationRangeMin = new Vector2(-45, 0);
			point.rotationRangeMax = new Vector2(45, 60);
			point.zoomDistanceMin = 1;
			point.zoomDistanceMax = 4;
			point.zoomStartDistance = 2;
			point.panEnabled = i % 2 == 0;
		}
		Field("freeplayViewPoint").AddComponent<CameraPoint>();

		GameObject dockAnchor = new GameObject("dockAnchor");
		UIElementDocker docker = dockAnchor.AddComponent<UIElementDocker>();
		docker.uiCamera = uiCamera;
		docker.dockHorizontal = UIElementDocker.DOCK_POSITION_H.Right;
		docker.dockVertical = UIElementDocker.DOCK_POSITION_V.Bottom;
		docker.elementPositionOffset = new Vector2(-100, 100);
		// Make builds this array with two buttons.
		foreach (GameObject dockButton in (GameObject[])fields["dockButtons"])
			dockButton.transform.parent = dockAnchor.transform;

		ObjectToScreenSizeModifier background = new GameObject("background").AddComponent<ObjectToScreenSizeModifier>();
		background.uiCamera = uiCamera;

		// Built inactive so its Awake and OnEnable run only at SetActive(true), after every field
		// is filled, as when a scene loads.
		GameObject controllerObject = new GameObject("GameController");
		controllerObject.SetActive(false);
		GameController controller = controllerObject.AddComponent<GameController>();
		foreach (KeyValuePair<string, object> field in fields.Where(field => field.Value != null))
			Set(controller, field.Key, field.Value);
		controllerObject.SetActive(true);
		return controller;
	}

	/// <summary>
	/// Recurses: GameObject and Component types get a new object named after the field, arrays and
	/// generic collections get numbered items, any other type gives null.
	/// </summary>
	static object Make(string name, Type type)
	{
		if (type == typeof(GameObject))
			return new GameObject(name);
		if (type == typeof(CustomButton))
			return MakeButton(name);
		if (type.IsSubclassOf(typeof(Component)))
			return new GameObject(name).AddComponent(type);
		if (type.IsArray || type.IsGenericType)
		{
			Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			// Generic collections get 2 items; arrays get 2 for dockButtons, 6 for subMenuButtons,
			// 3 for names ending in SubPopups and 8 otherwise, named name0, name1 and so on.
			int count = type.IsGenericType ? 2 : name == "dockButtons" ? 2 : name == "subMenuButtons" ? 6 : name.EndsWith("SubPopups") ? 3 : 8;
			IList items = type.IsArray ? Array.CreateInstance(itemType, count) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < count; i++)
			{
				if (type.IsArray)
					items[i] = Make(name + i, itemType);
				else
					items.Add(Make(name + i, itemType));
			}
			return items;
		}
		return null;
	}

	// Built inactive and enabled once its inspector values are set, as a scene loads.
	static CustomButton MakeButton(string name)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.SetActive(false);
		gameObject.AddComponent<Button>();
		CustomButton button = gameObject.AddComponent<CustomButton>();
		Set(button, "buttonImage", gameObject.AddComponent<Image>());
		Set(button, "buttonText", gameObject.AddComponent<TextMeshProUGUI>());
		Set(button, "normalImageColor", new Color(1, 1, 1, 1));
		Set(button, "highlightedImageColor", new Color(0, 0.5f, 1, 1));
		Set(button, "normalTextColor", new Color(0, 0, 0, 1));
		Set(button, "highlightedTextColor", new Color(1, 1, 1, 1));
		// Activating runs each component's Awake and OnEnable with the image, text and colours
		// already set.
		gameObject.SetActive(true);
		return button;
	}

	/// <summary>
	/// Looks the field up on the value's runtime type; a name that is not found makes the call
	/// throw.
	/// </summary>
	static void Set(object target, string field, object value) => target.GetType().GetField(field, AnyField).SetValue(target, value);
}
