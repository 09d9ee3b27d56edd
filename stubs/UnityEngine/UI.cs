// Stand-in for the Unity engine's UI and TextMesh Pro, which this machine lacks: only the members the scripts call.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Image : Graphic { }

	public class Text : Graphic { }

	public class Button : Behaviour
	{
		public bool interactable = true;
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic { }
}

namespace UnityEngine.Windows
{
	// GameController's using names this namespace; nothing in it is called.
	static class NamespaceMarker { }
}
