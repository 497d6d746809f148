// Stand-in for TextMesh Pro (TMPro): text components keep their text and colour. The mesh members
// that UIGameOver.TextAnim uses only compile; nothing calls that animation.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : UnityEngine.UI.Graphic
	{
		string value = string.Empty;
		public string text { get => value; set => this.value = value ?? string.Empty; }
		public bool havePropertiesChanged;
		public TMP_TextInfo textInfo = new TMP_TextInfo();
		public void ForceMeshUpdate() { }
		public void UpdateVertexData() { }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_TextInfo
	{
		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
	}

	public struct TMP_CharacterInfo
	{
		public bool isVisible;
		public int vertexIndex;
		public int materialReferenceIndex;
	}

	public struct TMP_MeshInfo
	{
		public Vector3[] vertices;
	}

	public class TMP_InputField : Behaviour
	{
		string value = string.Empty;
		public string text { get => value; set => this.value = value ?? string.Empty; }
	}
}
