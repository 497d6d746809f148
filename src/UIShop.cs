public class UIShop : UIPopup
{
}
