/*
 * Holds a track piece button's count label and disabled overlay image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TrackPieceButton : MonoBehaviour {

	public TextMeshProUGUI countText;
	public Image disabledOverlayImage;

		
}
