/// <summary>
/// A popup that adds nothing to UIPopup's Show.
/// </summary>
public class UIEditorPause : UIPopup
{
}
