// Stand-in for the Unity engine's lights, renderers, materials, textures, cameras and image
// pass: values are kept, nothing is drawn; a camera hands its frame through its effects'
// OnRenderImage. Written from what the game's scripts call; not the engine's code.
using System;

namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color ambientLight = Color.black;
		public static Color fogColor = Color.black;
	}

	public static class SystemInfo
	{
		/// Host side: whether this machine runs image effects.
		public static bool supportsImageEffects = true;
	}

	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	/// A frame image: what it was copied from and through which material.
	public class RenderTexture : Texture
	{
		public RenderTexture source;
		public Material material;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public Vector2 mainTextureOffset;
	}

	public static class Graphics
	{
		/// Copies source into destination through the material; no shader runs.
		public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
		{
			if (dest == null) return;
			dest.source = source;
			dest.material = mat;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// The renderer's own material, made on first use.
		public Material material
		{
			get
			{
				if (!mMaterial) mMaterial = new Material();
				return mMaterial;
			}
			set { mMaterial = value; }
		}
		Material mMaterial;
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white;
		public float endWidth = 1f;

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; }
		public void SetWidth(float start, float end) { endWidth = end; }
	}

	public class ParticleSystem : Component
	{
		/// Particles emitted so far.
		public int emitted;
		public void Emit(int count) { emitted += count; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
		public float range = 10f;
		public float spotAngle = 30f;
	}

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000f;
		/// Field of view in degrees, and distance of the near plane, where viewport rays start.
		const float FIELD_OF_VIEW = 60f, NEAR = 0.3f;
		/// The last frame this camera finished, after its image effects.
		public RenderTexture image;

		public static Camera main
		{
			get
			{
				foreach (Camera cam in World.All<Camera>()) if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
				return null;
			}
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(FIELD_OF_VIEW * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((position.x * 2f - 1f) * tan * ((float)Screen.width / Screen.height), (position.y * 2f - 1f) * tan, 1f);
			Vector3 dir = transform.TransformDirection(local);
			return new Ray(transform.position + dir * NEAR, dir);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
		}

		/// The frame's drawing pass: each enabled camera's frame goes through the OnRenderImage of
		/// its enabled behaviours, in order.
		internal static void RenderAll()
		{
			foreach (Camera cam in World.All<Camera>())
			{
				if (!cam.enabled) continue;
				RenderTexture frame = new RenderTexture();
				foreach (Component c in cam.gameObject.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (!mb || !mb.enabled || !mb.mAwoken) continue;
					System.Reflection.MethodInfo m = World.Find(mb.GetType(), "OnRenderImage", 2);
					if (m == null) continue;
					RenderTexture dest = new RenderTexture();
					World.Invoke(mb, m, new object[] { frame, dest });
					frame = dest;
				}
				cam.image = frame;
			}
		}
	}
}
