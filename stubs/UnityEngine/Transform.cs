// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy, positions through the parents
// (translation and scale), rotation, sibling order, path lookups, and the UI rectangle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentInternal;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Vector3 localScaleValue = Vector3.one;
		internal Quaternion localRot = Quaternion.identity;

		internal void CopyFrom(Transform old)
		{
			localPos = old.localPos; localScaleValue = old.localScaleValue; localRot = old.localRot;
			parentInternal = old.parentInternal; children = old.children;
		}
		internal void ReplaceWith(Transform t)
		{
			if (parentInternal != null) parentInternal.children[parentInternal.children.IndexOf(this)] = t;
			foreach (Transform c in t.children) c.parentInternal = t;
			old = true;
		}
		[NonSerialized] internal bool old;

		public Transform parent { get { return parentInternal; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				position = world;
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive && !Engine.IsAsleep(gameObject))
			{
				if (isActive) Engine.Activate(gameObject); else Engine.Deactivate(gameObject);
			}
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 lossyScale
		{
			get { return parentInternal == null ? localScaleValue : Vector3.Scale(parentInternal.lossyScale, localScaleValue); }
		}
		/// <summary>World position: the parents' translations and scales (rotation is not applied to positions).</summary>
		public Vector3 position
		{
			get { return parentInternal == null ? localPos : parentInternal.position + Vector3.Scale(parentInternal.lossyScale, localPos); }
			set
			{
				if (parentInternal == null) { localPos = value; return; }
				Vector3 s = parentInternal.lossyScale, d = value - parentInternal.position;
				localPos = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
			}
		}
		public void Rotate(float x, float y, float z) { localRot = localRot * Quaternion.Euler(x, y, z); }

		/// <summary>
		/// A root gives 0 here and SetSiblingIndex on a root does nothing, unlike Unity, where a
		/// root transform's sibling index is its place among the scene's root objects and can be
		/// changed.
		/// </summary>
		public int GetSiblingIndex() { return parentInternal == null ? 0 : parentInternal.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentInternal == null) return;
			List<Transform> l = parentInternal.children;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}

		/// <summary>A child by name, or a path of names split by '/'; inactive children are found too.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		internal IEnumerable<Transform> Walk(bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) yield break;
			yield return this;
			foreach (Transform c in children.ToArray())
				if (!c.destroyed)
					foreach (Transform d in c.Walk(includeInactive)) yield return d;
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition { get { return new Vector2(localPos.x, localPos.y); } set { localPos = new Vector3(value.x, value.y, localPos.z); } }
		/// <summary>Lower-left corner relative to the anchors: position less pivot share of the size.</summary>
		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
			set
			{
				Vector2 max = offsetMax;
				sizeDelta = max - value;
				anchoredPosition = value + new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y)); }
			set
			{
				Vector2 min = offsetMin;
				sizeDelta = value - min;
				anchoredPosition = min + new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
			}
		}
		/// <summary>
		/// The size here is sizeDelta alone; in Unity the rect also adds the parent's size times
		/// (anchorMax − anchorMin), so the two agree only when both anchors are the same point.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			// The anchors are ignored here, while Unity subtracts the parent's size times the
			// anchor spread from the given size before storing it in sizeDelta.
			if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size);
		}
	}
}
