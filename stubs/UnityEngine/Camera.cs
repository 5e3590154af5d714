// Stand-in for Unity's UnityEngine.Camera (the engine is not rebuilt here): Camera.main and a plain perspective or orthographic projection over Host.ScreenWidth x Host.ScreenHeight; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal float m_FieldOfView = 60f;
		internal bool m_Orthographic;
		internal float m_OrthographicSize = 5f;
		internal float m_NearClipPlane = 0.3f;
		internal int m_CullingMask = -1;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.s_Objects.ToArray())
				{
					if (go.m_Destroyed || !go.m_Live || go.m_Tag != "MainCamera")
						continue;
					foreach (Component c in go.m_Components)
					{
						Camera cam = c as Camera;
						if (cam != null && !cam.m_Destroyed && cam.m_Enabled)
							return cam;
					}
				}
				return null;
			}
		}

		/// <summary>Unity's old name for Camera.main.</summary>
		public static Camera mainCamera { get { return main; } }

		public int cullingMask
		{
			get { return m_CullingMask; }
			set { m_CullingMask = value; }
		}

		internal float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		internal bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		internal float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

		float Aspect { get { return Host.ScreenHeight > 0 ? (float)Host.ScreenWidth / Host.ScreenHeight : 1f; } }
		float TanHalf { get { return (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f); } }

		/// <summary>The ray from the camera through a screen point (pixels, origin bottom left), starting on the near plane.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = Host.ScreenWidth > 0 ? position.x / Host.ScreenWidth * 2f - 1f : 0f;
			float ny = Host.ScreenHeight > 0 ? position.y / Host.ScreenHeight * 2f - 1f : 0f;
			Transform t = transform;
			Ray ray = new Ray();
			if (m_Orthographic)
			{
				Vector3 local = new Vector3(nx * m_OrthographicSize * Aspect, ny * m_OrthographicSize, m_NearClipPlane);
				ray.origin = t.position + t.TransformDirection(local);
				ray.direction = t.forward;
			}
			else
			{
				Vector3 dir = t.TransformDirection(new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1f));
				ray.origin = t.position + dir * m_NearClipPlane;
				ray.direction = dir;
			}
			return ray;
		}

		/// <summary>Screen pixels (origin bottom left) of a world point; z is the depth in front of the camera.</summary>
		internal Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformDirection(position - transform.position);
			float hx = m_Orthographic ? m_OrthographicSize * Aspect : (p.z != 0f ? p.z : 1e-6f) * TanHalf * Aspect;
			float hy = m_Orthographic ? m_OrthographicSize : (p.z != 0f ? p.z : 1e-6f) * TanHalf;
			return new Vector3((p.x / hx + 1f) * 0.5f * Host.ScreenWidth, (p.y / hy + 1f) * 0.5f * Host.ScreenHeight, p.z);
		}

		/// <summary>The world point at a screen point (pixels) and a depth z in front of the camera.</summary>
		internal Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float nx = position.x / Host.ScreenWidth * 2f - 1f;
			float ny = position.y / Host.ScreenHeight * 2f - 1f;
			float hx = m_Orthographic ? m_OrthographicSize * Aspect : position.z * TanHalf * Aspect;
			float hy = m_Orthographic ? m_OrthographicSize : position.z * TanHalf;
			return transform.position + transform.TransformDirection(new Vector3(nx * hx, ny * hy, position.z));
		}
	}
}
