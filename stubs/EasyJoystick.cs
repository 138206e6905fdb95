// Stand-in for the on-screen joystick plug-in: a component that reports the stick's axis, which the
// host sets (EngineHost.Joystick).
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
	/// <summary>x strafes and y goes forward, each in -1..1.</summary>
	public Vector2 JoystickAxis => EngineHost.Joystick;
}
