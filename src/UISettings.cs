/// <summary>
/// Enters the Settings state, then shows; new hides Show, so a UIPopup reference skips the state
/// change.
/// </summary>
public class UISettings : UIPopup
{
	public new void Show()
	{
		GameState.Instance.ChangeGameState(gameState.Settings);
		base.Show();
	}
}
