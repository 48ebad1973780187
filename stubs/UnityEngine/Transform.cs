// Stand-in for the Unity engine: Transform, a local pose (position, rotation, scale) under an
// optional parent; world values are worked out through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Vector3 localPositionValue = Vector3.zero;
		private Quaternion localRotationValue = Quaternion.identity;
		private Vector3 localScaleValue = Vector3.one;
		private Transform parentValue;
		internal List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		// Setting the parent keeps the world position, rotation and scale, as the engine does.
		public Transform parent
		{
			get { return parentValue; }
			set
			{
				if (ReferenceEquals(value, parentValue))
					return;
				for (Transform t = value; (object)t != null; t = t.parentValue)
				{
					if (ReferenceEquals(t, this))
						return;
				}
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = LossyScale();
				if ((object)parentValue != null)
					parentValue.children.Remove(this);
				parentValue = value;
				if ((object)value != null)
					value.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				localScaleValue = (object)value == null ? worldScale : Vector3.Div(worldScale, value.LossyScale());
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.parentValue != null)
					t = t.parentValue;
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			// This returns an enumerator over a copy of the child list taken when the loop starts,
			// so reparenting children inside a foreach still visits each original child once;
			// Unity's own enumerator reads the live children by index instead.
			return children.ToArray().GetEnumerator();
		}

		public Vector3 position
		{
			get { return (object)parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = (object)parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = (object)parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		// The world scale, ignoring the skew of rotated non-uniform parents.
		internal Vector3 LossyScale()
		{
			if ((object)parentValue == null)
				return localScaleValue;
			return Vector3.Mul(parentValue.LossyScale(), localScaleValue);
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = localPositionValue + localRotationValue * Vector3.Mul(localScaleValue, point);
			return (object)parentValue == null ? inParent : parentValue.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = (object)parentValue == null ? point : parentValue.InverseTransformPoint(point);
			return Vector3.Div(Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue), localScaleValue);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.InverseTRS(localPositionValue, localRotationValue, localScaleValue);
				return (object)parentValue == null ? local : Matrix4x4.Multiply(local, parentValue.worldToLocalMatrix);
			}
		}

		// In local space, like the engine's defaults.
		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotationValue = localRotationValue * Quaternion.Euler(eulerAngles);
		}

		// Turns round a world axis through point by angle degrees.
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		// The old form: turns round a world axis through the object's own position, angle in radians.
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(direction, Vector3.up);
		}

		// Instantiate: the same local pose under the copy's parent.
		internal void CopyPose(Transform source, Transform newParent)
		{
			localPositionValue = source.localPositionValue;
			localRotationValue = source.localRotationValue;
			localScaleValue = source.localScaleValue;
			parentValue = newParent;
			if ((object)newParent != null)
				newParent.children.Add(this);
		}
	}
}
