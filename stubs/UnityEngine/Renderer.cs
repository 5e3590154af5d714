// Stand-in for Unity's renderers, Material, Texture, Mesh, ParticleSystem, Light, Projector and Color (the engine is not rebuilt here): the state the game sets and reads; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// These components and assets only hold the values the game sets and reads back, and nothing
	/// is drawn. ParticleSystem only flips a playing flag and zeroes a count. Color's alpha is
	/// internal here, unlike Unity, where a is a public field.
	/// </summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		internal float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }

		public override string ToString()
		{
			return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")";
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Mesh : Object
	{
	}

	public class Material : Object
	{
		internal Color m_Color = Color.white;
		internal Texture m_MainTexture;
		internal Vector2 m_MainTextureScale = new Vector2(1f, 1f);
		internal Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		internal Material()
		{
		}

		public Material(Material source)
		{
			m_Name = source.m_Name;
			m_Color = source.m_Color;
			m_MainTexture = source.m_MainTexture;
			m_MainTextureScale = source.m_MainTextureScale;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public Texture mainTexture
		{
			get { return m_MainTexture; }
			set { m_MainTexture = value; }
		}

		public Vector2 mainTextureScale
		{
			get { return m_MainTextureScale; }
			set { m_MainTextureScale = value; }
		}

		public void SetColor(string propertyName, Color color)
		{
			if (propertyName == "_Color")
				m_Color = color;
			else
				m_Colors[propertyName] = color;
		}
	}

	public class Renderer : Component
	{
		internal bool m_Enabled = true;
		internal Material m_Material;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>The renderer's own material (made on first use, as Unity makes an instance).</summary>
		public Material material
		{
			// When no material was set, this returns a new blank white material, rather than an
			// instance copied from the renderer's shared material as in Unity.
			get
			{
				if (m_Material == null)
					m_Material = new Material();
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		internal List<Vector3> m_Positions = new List<Vector3>();

		public void SetVertexCount(int count)
		{
			while (m_Positions.Count < count)
				m_Positions.Add(Vector3.zero);
			if (count >= 0 && m_Positions.Count > count)
				m_Positions.RemoveRange(count, m_Positions.Count - count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < m_Positions.Count)
				m_Positions[index] = position;
			else
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
		}
	}

	public class ParticleSystem : Component
	{
		internal bool m_Playing;
		internal int m_ParticleCount;

		public void Play()
		{
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}

		public void Clear()
		{
			m_ParticleCount = 0;
		}
	}

	public class Light : Behaviour
	{
		internal float m_Intensity = 1f;

		public float intensity
		{
			get { return m_Intensity; }
			set { m_Intensity = value; }
		}
	}

	public class Projector : Behaviour
	{
		internal float m_OrthographicSize = 10f;

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}
	}
}
