/*
 * Base for input sticks: moving flags active input; position gives the 2D value.
 */
using UnityEngine;

public abstract class Joystick : MonoBehaviour
{
	public bool moving { get; protected set; }
	public abstract Vector2 position { get; }
}
