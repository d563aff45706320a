using UnityEngine;

/// <summary>
/// Walkthrough camera: the body turns on yaw and a child pivot takes pitch, clamped to ±60 degrees.
/// </summary>
[RequireComponent(typeof (CharacterController))]
public class FpsController : MonoBehaviour, ICharacterController
{
	public const string rotateVerticalAxis = "JoystickSecondaryVertical";

	public Joystick moveTouchPad;
	public Joystick rotateTouchPad;
	public Transform cameraPivot;
	public float speed = 7.0f;
	public float altSpeed = 0.3f;
	public Vector2 rotationSpeed = new Vector2(150f, 75f);
	public Vector2 altRotationSpeed = new Vector2(4f, 4f);

	private Transform thisTransform;
	private CharacterController character;
	private float cameraRotationY = 0f;

	void Awake()
	{
		thisTransform = transform;
		character = GetComponent<CharacterController>();
	}

	void OnEndGame()
	{
		// Disable joystick when the game ends
		if (moveTouchPad != null) moveTouchPad.enabled = false;
		if (rotateTouchPad != null) rotateTouchPad.enabled = false;

		// Don't allow any more control changes when the game ends
		enabled = false;
	}

	void Update()
	{
		Vector3 movement = Vector3.zero;

		// Read inputs
		if (moveTouchPad != null && moveTouchPad.moving)
		{
			Vector2 pos = moveTouchPad.position;
			movement = new Vector3(pos.x, 0, pos.y);
		}

		// The joystick gives direction; speed is in units per second, e.g. 7 * 0.02 s = 0.14 per
		// frame at full tilt. Gravity is added after, so speed does not scale it.
		movement = thisTransform.TransformDirection(movement) * speed;
		movement += Physics.gravity; // Add gravity
		movement *= Time.deltaTime;

		// Move the controller
		character.Move(movement);

		Vector2 rotationVector = Vector2.zero;
		if (rotateTouchPad != null && rotateTouchPad.moving)
			rotationVector = rotateTouchPad.position;

		// Apply look rotation
		if (rotationVector != Vector2.zero)
		{
			rotationVector.x *= rotationSpeed.x * Time.deltaTime;
			rotationVector.y *= rotationSpeed.y * Time.deltaTime;
			thisTransform.Rotate(0, rotationVector.x, 0);
			cameraRotationY -= rotationVector.y;
			cameraRotationY = Mathf.Clamp(cameraRotationY, -60f, 60f);
			cameraPivot.localEulerAngles = new Vector3(cameraRotationY, 0, 0);
		}
	}

	public void Panned(Vector2 delta)
	{
		Vector2 rotationVector = delta;
		rotationVector.x *= rotationSpeed.x;
		rotationVector.y *= rotationSpeed.y;

		// Pan deltas are scaled by frame time plus a fixed 1.5 boost on top of rotationSpeed.
		rotationVector *= Time.deltaTime * 1.5f;
		thisTransform.Rotate(0, rotationVector.x, 0);
		cameraRotationY -= rotationVector.y;
		cameraRotationY = Mathf.Clamp(cameraRotationY, -60f, 60f);
		cameraPivot.localEulerAngles = new Vector3(cameraRotationY, 0, 0);
	}

	public void SetPosition(Vector3 position)
	{
		thisTransform.position = position;
	}

	public void SetRotation(float rotation)
	{
		thisTransform.localEulerAngles = new Vector3(0, rotation, 0);
	}

	public void SetParent(Transform parent, bool worldPositionStays)
	{
		thisTransform.SetParent(parent, worldPositionStays);
	}

	public void OnAlternativeDeltaMove(Vector2 delta)
	{
		// On touch devices we usually don't need it; drag events on the empty space of the screen do it more intuitively
		if (rotateTouchPad != null && rotateTouchPad.moving)
			return;

		Vector2 rotationVector = delta;
		// Negated x reverses the yaw for this input compared with the joystick.
		rotationVector.x *= -altRotationSpeed.x;
		rotationVector.y *= altRotationSpeed.y;

		thisTransform.Rotate(0, rotationVector.x, 0);
		cameraRotationY += rotationVector.y;
		cameraRotationY = Mathf.Clamp(cameraRotationY, -60f, 60f);
		cameraPivot.localEulerAngles = new Vector3(cameraRotationY, 0, 0);
	}

	public void OnAlternativeDeltaMoveTwoFinger(Vector2 delta)
	{
		// On touch devices we usually don't need it
		if (moveTouchPad != null && moveTouchPad.moving)
			return;

		// Moves opposite the finger drag; no frame-time scaling, so the distance depends on delta
		// alone.
		Vector3 translation = new Vector3(-delta.x, 0f, -delta.y);
		translation.x *= altSpeed;
		translation.z *= altSpeed;
		translation = thisTransform.TransformDirection(translation);
		character.Move(translation);
	}
}
