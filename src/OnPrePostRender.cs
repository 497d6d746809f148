using UnityEngine;

public class OnPrePostRender : MonoBehaviour
{
	/// <summary>
	/// The round's screenshot is taken at the screen's size, so its texture follows the screen.
	/// </summary>
	public void OrientationChanged()
	{
		GameState.Instance.inGamescreenshotRenderTexture = new RenderTexture(Screen.width, Screen.height, 24);
	}
}
