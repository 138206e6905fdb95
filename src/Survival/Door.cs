/*
 * Swings a door about its joint between closed (0°) and open (±90°) with a four-state machine.
 * UseDoor advances the state and flags motion. FixedUpdate then eases the angle each physics step
 * until the target is reached, and then clears the flag.
 */
using UnityEngine;

namespace Survival
{
	public class Door : MonoBehaviour 
	{
		public enum DoorState
		{
			Closed,
			Opened,
			Closing,
			Opening,
		}

		public DoorState state;
		public Transform joint;

		float angle;
		float angleChangeSpeed;
		bool isAction;
		int side;

		// Use this for initialization
		void Start () 
		{
			side = 1;
			state = DoorState.Closed;
		}
		
		void FixedUpdate () 
		{
			if (isAction)
			{
				switch (state)
				{
				case DoorState.Closed:
					isAction = false;
					break;
				case DoorState.Opened:
					isAction = false;
					break;

				//change angle
				case DoorState.Opening:
					// SmoothDamp works on the unsigned angle, and the sign is reapplied from side.
					// Snapping at 89.9 ends an approach that would otherwise never reach exactly
					// 90.
					angle = side*Mathf.SmoothDamp(Mathf.Abs(angle), 90.0f, ref angleChangeSpeed, 5.0f*Time.fixedDeltaTime);
					if (Mathf.Abs(angle) > 89.9f)
					{
						angle = side*90;
						state = DoorState.Opened;
						isAction = false;
					}
					joint.localRotation = Quaternion.Euler(0.0f, angle, 0.0f);
					break;

				case DoorState.Closing:
					angle = side*Mathf.SmoothDamp(Mathf.Abs(angle), 0.0f, ref angleChangeSpeed, 5.0f*Time.fixedDeltaTime);
					if (Mathf.Abs(angle) < 0.05f)
					{
						angle = 0.0f;
						state = DoorState.Closed;
						isAction = false;
					}
					joint.localRotation = Quaternion.Euler(0.0f, angle, 0.0f);
					break;
				}
			}
		}

		public void UseDoor(Vector3 personPos)
		{
			switch (state)
			{
			case DoorState.Closed:
				Vector3 localPos = joint.InverseTransformPoint(personPos);
				// The swing direction is chosen only when starting from Closed, from the side of
				// the joint's local z axis the person is on. Reversals mid-swing keep the current
				// side.
				side = (localPos.z > 0) ? 1 : -1;
				state = DoorState.Opening;
				break;
			case DoorState.Opened:
				state = DoorState.Closing;
				break;
			case DoorState.Opening:
				// Using the door mid-swing reverses it. angleChangeSpeed is kept, so the reversal
				// eases out of the current speed.
				state = DoorState.Closing;
				break;
			case DoorState.Closing:
				state = DoorState.Opening;
				break;
			}
			isAction = true;
		}
	}
}
