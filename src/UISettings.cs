public class UISettings : UIPopup
{
}
