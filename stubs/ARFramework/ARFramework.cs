// Plain stand-in for Bloc.ARFramework, the AR session and model placement on a camera device, which this machine
// lacks: only the members GameController uses. No camera or tracking runs; the host sets ModelPlaced as placing would.
using UnityEngine;

namespace Bloc.ARFramework
{
	public class ARController : MonoBehaviour
	{
		bool isAR;

		public bool IsAR
		{
			get => isAR;
			set
			{
				isAR = value;
				Debug.Log("AR session " + (value ? "on" : "off"));
			}
		}
	}

	public class ARModelController : MonoBehaviour
	{
		public bool PlacementMode { get; set; }
		public bool ModelPlaced { get; set; }
	}
}
