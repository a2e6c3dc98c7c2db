// Stand-in for the Unity engine: cameras, GUI elements, meshes, materials and particles hold their
// values; what reaches the screen is the text that Engine prints.
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public static Camera main {
			// Returns the first live Camera of any tag, whereas Unity's Camera.main returns the
			// first enabled camera tagged MainCamera.
			get { return Engine.Live<Camera>().FirstOrDefault(); }
		}
	}

	public class GUIText : Behaviour {
		public string text;
		public Color color = Color.white;
		public int fontSize;
	}

	public class GUITexture : Behaviour {
		public Color color = Color.white;
		public Rect pixelInset;
	}

	public class Material : Object {
		public Material(string name) {
			this.name = name;
		}
	}

	public class MeshRenderer : Component {
		public Material sharedMaterial;
	}

	public class Mesh : Object {
		Vector3[] vertexArray = new Vector3[0];
		Vector2[] uvArray = new Vector2[0];

		public Vector3[] vertices {
			get { return (Vector3[])vertexArray.Clone(); }
			set { vertexArray = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv {
			get { return (Vector2[])uvArray.Clone(); }
			set { uvArray = (Vector2[])value.Clone(); }
		}

		public int vertexCount {
			get { return vertexArray.Length; }
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class ParticleSystem : Component {
		public int particleCount { get; private set; }

		public void Emit(int count) {
			particleCount += count;
		}
	}
}
