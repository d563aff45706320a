using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// Marks the object view of a door.
	/// </summary>
	public class ObjectViewDoor : MonoBehaviour
	{
	}
}
