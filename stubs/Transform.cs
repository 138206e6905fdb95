// Stand-in for the engine's Transform and RectTransform: the hierarchy, local and world position,
// rotation and scale, and the point and direction conversions the scripts use.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void CopyFrom(Transform other)
		{
			localPosition = other.localPosition;
			localRotation = other.localRotation;
			localScale = other.localScale;
			parentTf = other.parentTf;
			if (parentTf != null) parentTf.children[parentTf.children.IndexOf(other)] = this;
			children.AddRange(other.children);
			foreach (Transform c in children) c.parentTf = this;
		}

		public Transform parent { get { return parentTf; } set { SetParent(value, true); } }
		public Transform root => parentTf == null ? this : parentTf.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (parentTf != null) parentTf.children.Remove(this);
			parentTf = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		public Vector3 lossyScale => parentTf == null ? localScale : Vector3.Scale(parentTf.lossyScale, localScale);

		public Vector3 position
		{
			get { return parentTf == null ? localPosition : parentTf.TransformPoint(localPosition); }
			set { localPosition = parentTf == null ? value : parentTf.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTf == null ? localRotation : parentTf.rotation * localRotation; }
			set { localRotation = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTf == null ? local : parentTf.TransformPoint(local);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentTf == null ? p : parentTf.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulers) { rotation = rotation * Quaternion.Euler(eulers); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// These are plain values that nothing reads. Setting anchoredPosition leaves localPosition
		/// and position unchanged, unlike Unity, where it moves the transform relative to its
		/// anchors.
		/// </summary>
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}
}
