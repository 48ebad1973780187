// Stand-in for the Unity engine: audio, particles, renderers, materials, meshes, textures and
// text assets, kept as data (nothing is heard or drawn).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length;   // seconds
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		private bool playing;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Pause()
		{
			playing = false;
		}

		internal override void EngineEnable()
		{
			if (playOnAwake && (object)clip != null)
				playing = true;
		}

		internal override void EngineDisable()
		{
			playing = false;
		}
	}

	public sealed class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startLifetime = 5f;
		public float emissionRate = 10f;
		private bool playing;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		/// <summary>
		/// Clear and Simulate have empty bodies here, so no particles are removed or advanced.
		/// Unity's versions clear the live particles or fast-forward them.
		/// </summary>
		public void Clear()
		{
		}

		public void Simulate(float t)
		{
		}
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class Renderer : Component
	{
		[SerializeField]
		private bool enabledFlag = true;
		[SerializeField]
		private Material[] sharedMaterialList = new Material[0];
		private bool ownMaterials;

		public bool enabled
		{
			get { return enabledFlag; }
			set { enabledFlag = value; }
		}

		// Enabled on an active object whose position is in the main camera's view.
		public bool isVisible
		{
			get
			{
				Vector3 v = Camera.main ? Camera.main.WorldToViewportPoint(transform.position) : Vector3.zero;
				return enabledFlag && !destroyed && gameObject.activeSelf && v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
			}
		}

		public Material sharedMaterial
		{
			get { return sharedMaterialList.Length > 0 ? sharedMaterialList[0] : null; }
			set
			{
				if (sharedMaterialList.Length == 0)
					sharedMaterialList = new Material[1];
				sharedMaterialList[0] = value;
			}
		}

		// This renderer's own copy of the shared material, made on first use.
		public Material material
		{
			get
			{
				MakeOwnMaterials();
				return sharedMaterial;
			}
			set
			{
				ownMaterials = true;
				sharedMaterial = value;
			}
		}

		public Material[] materials
		{
			get
			{
				MakeOwnMaterials();
				return (Material[])sharedMaterialList.Clone();
			}
			set
			{
				ownMaterials = true;
				sharedMaterialList = (Material[])value.Clone();
			}
		}

		private void MakeOwnMaterials()
		{
			if (ownMaterials)
				return;
			ownMaterials = true;
			Material[] own = new Material[sharedMaterialList.Length];
			for (int i = 0; i < own.Length; i++)
			{
				if ((object)sharedMaterialList[i] != null)
				{
					own[i] = new Material(sharedMaterialList[i]);
					own[i].name = sharedMaterialList[i].name + " (Instance)";
				}
			}
			sharedMaterialList = own;
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public sealed class Mesh : Object
	{
		/// <summary>
		/// The mesh arrays are plain fields handed out as they are, so editing an element changes
		/// the mesh. Unity's mesh properties return copies.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			colors = new Color[0];
			uv = new Vector2[0];
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The format and mipmap arguments are ignored here. Unity keeps both on the texture.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}
	}

	public sealed class TextAsset : Object
	{
		private string content;

		public TextAsset(string text)
		{
			content = text;
		}

		public string text
		{
			get { return content; }
		}
	}
}
