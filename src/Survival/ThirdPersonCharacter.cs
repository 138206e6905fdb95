/*
 * Drives a character from a desired move vector. Move turns the vector into a local turn angle and
 * a move amount. It rotates the transform directly and feeds the amount to the Animator. The
 * Animator's root motion then comes back through OnAnimatorMove as Rigidbody velocity. Ground
 * status is always reported as grounded, so root motion is always applied.
 */
using System;
using UnityEngine;

namespace Survival
{
	public class ThirdPersonCharacter : MonoBehaviour
	{
		[SerializeField] float m_MovingTurnSpeed = 360;
		[SerializeField] float m_StationaryTurnSpeed = 180;
		[Range( 1f, 4f )][SerializeField] float m_GravityMultiplier = 2f;
		[SerializeField] float m_MoveSpeedMultiplier = 1f;
		[SerializeField] float m_AnimSpeedMultiplier = 1f;
		[SerializeField] float m_GroundCheckDistance = 0.1f;

		private const float k_Half = 0.5f;
		private Rigidbody m_Rigidbody;
		private Animator m_Animator;
		private bool m_IsGrounded;
		private float m_OrigGroundCheckDistance;
		private float m_TurnAmount;
		private float m_ForwardAmount;
		private float m_MoveAmount;
		private Vector3 m_GroundNormal;
		private float m_CapsuleHeight;
		private Vector3 m_CapsuleCenter;
		private CapsuleCollider m_Capsule;

		/// <summary>
		/// Looked up on this object or its children in Start.
		/// </summary>
		public UnityEngine.NavMeshAgent agent { get; private set; }

		/// <summary>
		/// The Animator and Rigidbody are cached in Awake because Start and Move depend on them.
		/// </summary>
		void Awake()
		{
			m_Animator = GetComponent<Animator> ();
			m_Rigidbody = GetComponent<Rigidbody> ();
		}

		void Start()
		{
			agent = GetComponentInChildren<UnityEngine.NavMeshAgent>();
			m_Capsule = GetComponent<CapsuleCollider>();
			m_CapsuleHeight = m_Capsule.height;
			m_CapsuleCenter = m_Capsule.center;

			// Freezing all rotation axes keeps physics from tipping the capsule. Turning happens
			// only through transform.Rotate.
			m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			m_OrigGroundCheckDistance = m_GroundCheckDistance;
		}

		public void  Move(Vector3 move, bool crouch, bool jump)
		{
			// Clamps input length to 1 so diagonal input is no faster; shorter input keeps its
			// size.
			if (move.magnitude > 1f) move.Normalize();
			move = transform.InverseTransformDirection(move);
			CheckGroundStatus();
			move = Vector3.ProjectOnPlane(move, m_GroundNormal);
			// Atan2 gives the angle in radians from local forward to the move direction. For
			// example, pure right input (x 1, z 0) gives about 1.571.
			m_TurnAmount = Mathf.Atan2(move.x, move.z);
			m_ForwardAmount = move.z;

			// The horizontal length of the local move vector, from 0 to 1, used for the animation
			// blend.
			m_MoveAmount = Mathf.Sqrt( move.x * move.x + move.z * move.z );

			ApplyExtraTurnRotation();

			UpdateAnimator(move);
		}


		void UpdateAnimator(Vector3 move)
		{
			// Damped over 0.1 seconds, so the Animator value eases toward m_MoveAmount instead of
			// jumping to it.
			m_Animator.SetFloat("Move", m_MoveAmount, 0.1f, Time.deltaTime);
		}


		void HandleAirborneMovement()
		{
			// Adds only the extra part of gravity. With a multiplier of 2, one more g is applied
			// on top of normal gravity.
			Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
			m_Rigidbody.AddForce(extraGravityForce);
			// While rising, the check distance is shortened to 0.01. It returns to its original
			// value once the body falls.
			m_GroundCheckDistance = m_Rigidbody.velocity.y < 0 ? m_OrigGroundCheckDistance : 0.01f;
		}


		void ApplyExtraTurnRotation()
		{
			// Lerp clamps m_ForwardAmount to 0..1. Sideways or backward input turns at the
			// stationary speed. With pure right input, that is 1.571 × 180 ≈ 283 degrees per
			// second.
			float turnSpeed = Mathf.Lerp( m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount );
			transform.Rotate( 0, m_TurnAmount * turnSpeed * Time.deltaTime, 0 );
		}
			
		public void OnAnimatorMove()
		{
			if (m_IsGrounded && Time.deltaTime > 0) {
				// Converts this frame's root-motion displacement into a velocity. The vertical
				// velocity is kept, so physics still controls falling.
				Vector3 velocity = (m_Animator.deltaPosition * m_MoveSpeedMultiplier) / Time.deltaTime;
				velocity.y = m_Rigidbody.velocity.y;
				m_Rigidbody.velocity = velocity;
			}
		}


		void CheckGroundStatus()
		{
			m_IsGrounded = true;
		}

		/// <summary>
		/// Removes the agent, physics body, collider and this script, so the character stops being
		/// moved.
		/// </summary>
		public void Kill()
		{
			Destroy (agent);
			Destroy (m_Rigidbody);
			Destroy (m_Capsule);
			Destroy (this);
		}

	}
}
