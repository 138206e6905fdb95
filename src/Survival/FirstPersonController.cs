using UnityEngine;

namespace Survival
{
	/// <summary>
	/// Walks the player with the on-screen joystick, turns it with the look axes, keeps its feet on
	/// the ground found by a downward ray and jumps with the jump button. The transform's position
	/// is the feet; yaw turns the transform, pitch turns cameraTransform.
	/// </summary>
	public class FirstPersonController : MonoBehaviour
	{
		public Transform cameraTransform;
		public int groundMask;
		public float walkSpeed = 4f;
		public float lookSpeed = 1f;
		public float jumpSpeed = 5f;
		public float gravity = 20f;

		/// <summary>
		/// While set, the player neither moves nor turns; falling goes on.
		/// </summary>
		public bool locked;

		// The ground ray starts this high above the feet, so steps up to it are climbed; while on
		// the ground, ground up to stepDown below the feet is followed instead of fallen to.
		const float rayHeight = 1f;
		const float stepDown = 0.3f;
		const float maxPitch = 80f;

		float yaw;
		float pitch;
		float verticalSpeed;
		bool grounded;

		void Awake()
		{
			yaw = transform.eulerAngles.y;
		}

		void Start()
		{
			Game.Instance.gameUI.jumpButton.onClick.AddListener(Jump);
		}

		void Update()
		{
			Vector3 position = transform.position;

			if (CanMove())
			{
				yaw += Input.GetAxis("Mouse X") * lookSpeed;
				pitch = Mathf.Clamp(pitch + Input.GetAxis("Mouse Y") * lookSpeed, -maxPitch, maxPitch);
				transform.rotation = Quaternion.Euler(0f, yaw, 0f);
				// A negative angle about x looks up.
				cameraTransform.localRotation = Quaternion.Euler(-pitch, 0f, 0f);

				Vector2 axis = Game.Instance.gameUI.joystick.JoystickAxis;
				position += (transform.right * axis.x + transform.forward * axis.y) * walkSpeed * Time.deltaTime;
			}

			// Time.deltaTime is 0 while time stands still, so nothing falls then.
			verticalSpeed -= gravity * Time.deltaTime;
			position.y += verticalSpeed * Time.deltaTime;

			RaycastHit hit;
			float reach = grounded ? stepDown : 0f;
			if (verticalSpeed <= 0f &&
				Physics.Raycast(position + new Vector3(0f, rayHeight, 0f), new Vector3(0f, -1f, 0f), out hit, rayHeight + stepDown, groundMask) &&
				hit.point.y >= position.y - reach)
			{
				position.y = hit.point.y;
				verticalSpeed = 0f;
				grounded = true;
			}
			else
			{
				grounded = false;
			}

			transform.position = position;
		}

		/// <summary>
		/// Turns the player to the yaw y (degrees); later turning goes on from it.
		/// </summary>
		public void SetYRotation(float y)
		{
			yaw = y;
			transform.rotation = Quaternion.Euler(0f, yaw, 0f);
		}

		void Jump()
		{
			if (CanMove() && grounded)
			{
				verticalSpeed = jumpSpeed;
				grounded = false;
			}
		}

		bool CanMove()
		{
			return Game.Instance.state == Game.GameState.Game && !locked;
		}
	}
}
