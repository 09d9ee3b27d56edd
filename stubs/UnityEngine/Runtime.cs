// Stand-in for the Unity engine, which this machine lacks: cameras, screen, pointer, time, platform and console, with
// the members the scripts call. The host sets the screen, the pointer and the platform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// An orthographic camera at its position looking along +z: 2 x orthographicSize world units span Screen.height pixels.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);

		float unitsPerPixel => orthographicSize * 2 / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 position) =>
			transform.position + new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 offset = position - transform.position;
			return new Vector3(offset.x / unitsPerPixel + Screen.width / 2f, offset.y / unitsPerPixel + Screen.height / 2f, offset.z);
		}

		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), new Vector3(0, 0, 1));
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Material : Object
	{
		// Nothing is drawn here.
		public void SetTexture(string name, Texture value) { }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; } = 1f / 60;
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	/// <summary>
	/// The pointer as the host sets it; the mouse axes are its movement since the last frame, a tenth per pixel.
	/// </summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static readonly bool[] mouseButtons = new bool[2];
		public static float scrollWheel;
		public static Touch[] touches = new Touch[0];
		internal static Vector3 lastMousePosition;

		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetMouseButton(int button) => mouseButtons[button];

		public static float GetAxis(string axisName) => axisName switch
		{
			"Mouse X" => (mousePosition.x - lastMousePosition.x) * 0.1f,
			"Mouse Y" => (mousePosition.y - lastMousePosition.y) * 0.1f,
			"Mouse ScrollWheel" => scrollWheel,
			_ => 0
		};
	}

	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android }

	public enum UserAuthorization { WebCam }

	public class AsyncOperation
	{
		public event Action<AsyncOperation> completed;

		internal void Complete() => completed?.Invoke(this);
	}

	public static class Application
	{
		internal static readonly RuntimePlatform thisPlayer =
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		public static int targetFrameRate;
		public static RuntimePlatform platform = thisPlayer;
		// The camera permission, and the answer the user gives when the permission dialog asks.
		public static bool webCamAuthorized, webCamAnswer;
		public static string openedURL;

		// No browser here: the URL goes to the console.
		public static void OpenURL(string url)
		{
			openedURL = url;
			Console.WriteLine("Opened URL: " + url);
		}

		public static bool HasUserAuthorization(UserAuthorization mode) => webCamAuthorized;

		/// <summary>
		/// The permission dialog: answered on the next frame.
		/// </summary>
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
		{
			AsyncOperation dialog = new AsyncOperation();
			Engine.nextFrame.Add(() =>
			{
				webCamAuthorized = webCamAnswer;
				dialog.Complete();
			});
			return dialog;
		}
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		public static bool HasKey(string key) => ints.ContainsKey(key);
		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
	}
}
