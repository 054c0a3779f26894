// Stand-in for the Unity engine: a material is only the texture it shows.
namespace UnityEngine {
	public class Material : Object {
		public Texture2D mainTexture;

		public Material(Texture2D texture) {
			mainTexture = texture;
			name = texture != null ? texture.name : string.Empty;
		}
	}
}
