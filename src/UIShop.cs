/// <summary>
/// Enters the Shop state, then shows; new hides Show, so a UIPopup reference skips the state
/// change.
/// </summary>
public class UIShop : UIPopup
{
	public new void Show()
	{
		GameState.Instance.ChangeGameState(gameState.Shop);
		base.Show();
	}
}
