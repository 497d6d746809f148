/*
 * Runs the costume shop screen, which has a sideways carousel of costume buttons for one category,
 * a preview ball in the top half of the screen, and a gift box that trades ten tokens of one tier
 * for a random costume. Each frame, Update reads the pointer and picks a mode from where the press
 * began. The top half spins the ball and the bottom half scrolls the carousel through offsetX.
 * UpdateItems turns offsetX into positions, scales and the selected index. Init builds the
 * carousel for activeCostumeTab, and TabSelected and Refresh destroy the old buttons first. The
 * gift runs NewCostumeButton, then PunchGift three times, then ClaimGiftButton.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using DG.Tweening;
using SA.IOSNative.StoreKit;
using RavingBots.CartoonExplosion;
using GameAnalyticsSDK;

public class UICostumes : MonoBehaviour 
{
	public GameObject buyButton;
	public GameObject fbButton;
	public GameObject twButton;
	public TextMeshProUGUI priceText;
	/// <summary>
	/// The carousel item nearest the centre eases toward a scale of 1.2, and every other item eases
	/// toward 0.7.
	/// </summary>
	private static float unselectedScale = 0.7f;
	private static float selectedScale = 1.2f;

	// THESE ARE FOR THE INTERNAL CHARACTER DRAG:
	private GameObject character; // BALL INSIDE MAIN MENU SCENE
	/// <summary>
	/// During a drag this is reset to the pointer each frame, so differences from it are per-frame
	/// moves; characterDragStart keeps the press point.
	/// </summary>
	private Vector2 dragStart;
	private Vector2 characterDragStart;
	/// <summary>
	/// Holds the last per-frame horizontal drag of the ball, which is reused after release as spin
	/// momentum that decays.
	/// </summary>
	private float lastDiff = 0f;
	private bool dragging;
	private bool draggingCharacter;
	private bool lastDragWasCharacter;
	/// <summary>
	/// Yaw of the ball in degrees, written to its Rigidbody as a rotation about the vertical axis.
	/// </summary>
	private float currAngle = 0f;

	public Transform costumeSlotsHolder;
	/// <summary>
	/// The x value of 145 is the carousel spacing: item i sits at i*145 + offsetX, so offsetX =
	/// -145*i centres item i.
	/// </summary>
	private Vector2 buttonSize = new Vector2(145, 250);
	private RectTransform rectt;
	private costumeType activeCostumeTab;
	public TextMeshProUGUI itemNameText;
	private GameObject[] shopItems;
	public int selectedItemIndex;
	/// <summary>
	/// A value of -1 means no item has been announced since the last build, so UpdateItems shows
	/// the name but does not equip anything or change the buy and social buttons.
	/// </summary>
	private int previousItemIndex;
	/// <summary>
	/// Local x of the centred item, eased toward 0 so a newly centred item slides in rather than
	/// jumping.
	/// </summary>
	private float selectedPosX;
	/// <summary>
	/// Kept between -(count-1)*145 and 0, so neither the first nor the last item can scroll past
	/// the centre.
	/// </summary>
	private float offsetX;
	/// <summary>
	/// Carousel fling speed in canvas units per frame after release; 0 means the carousel snaps to
	/// the selected item.
	/// </summary>
	private float velocity;
	public Color colorUnlocked;
	public Color colorLocked;
	public Material lockedCostumeMaterial;
	/// <summary>
	/// Ball rotation captured on press and on release; the drag angle is added to its yaw.
	/// </summary>
	private Quaternion rbRotation = Quaternion.identity;

	public TextMeshProUGUI commonCountText;
	public TextMeshProUGUI rareCountText;
	public TextMeshProUGUI epicCountText;

	public GameObject commonButton;
	public GameObject rareButton;
	public GameObject epicButton;
	public GameObject openGiftUI;
	public Sprite[] giftImages;
	public Image giftImage;
	/// <summary>
	/// Number of punches on the current gift, 0 to 3; the third punch opens it.
	/// </summary>
	private int punchCount;
	public GameObject punchButton;
	public GameObject claimButton;

	public TextMeshProUGUI newText;
	public TextMeshProUGUI newCostumeNameText;
	public GameObject newCostumeHolder;
	private GameObject newCostumeModel;
	public bool giftOpened;
	/// <summary>
	/// Token tier of the gift being opened (0, 1 or 2), used both to pick the costume pool and to
	/// choose which token count is spent.
	/// </summary>
	private int currentNewCostume;

	public CartoonExplosionFX punchParticles;
	public Image flashPanel;
	public GameObject newGiftBg;

	public GameObject giftBox;
	/// <summary>
	/// Captured once in Awake, so the wobble in Update always swings around the box's starting
	/// pose.
	/// </summary>
	private Quaternion giftBoxRotation;

	public Button[] costumeButtons;
	public Image[] costumeButtonImages;
	public Color[] costumeButtonColors;

	void Awake()
	{
		rectt = costumeSlotsHolder.GetComponent<RectTransform>();
		// Lowers the carousel by a twelfth of the screen height, converted to canvas units; for
		// example, a 1200-pixel screen with screenScale 1 gives -100.
		rectt.localPosition = new Vector3(0, -Screen.height/12f/GameState.screenScale, 0);
		activeCostumeTab = costumeType.Eye;
		shopItems = null;

		giftBoxRotation = giftBox.transform.rotation;

		buyButton.SetActive(false);
		fbButton.SetActive(false);
		twButton.SetActive(false);
		previousItemIndex = -1;
	}

	void Start() 
	{
		Init();
	}

	void Update()
	{
		// Swings the gift box yaw by up to 10 degrees either side with sin(Time.time).
		if(giftBox.activeSelf)
			giftBox.transform.rotation = Quaternion.Euler(giftBoxRotation.eulerAngles.x, giftBoxRotation.eulerAngles.y+Mathf.Sin(Time.time)*10, giftBoxRotation.eulerAngles.z);

		// The press position fixes the mode for the whole gesture: above half the screen height it
		// rotates the ball, and below it it scrolls costumes.
		if(Input.GetMouseButtonDown(0))
		{
			dragStart = Input.mousePosition;
			characterDragStart = dragStart;
			// mouse is in the screen top half
			if(dragStart.y > Screen.height/2f)
			{
				draggingCharacter = true;
				// Needs character to be set, which OnEnable does before any input can arrive.
				rbRotation = character.GetComponent<Rigidbody>().rotation;
				currAngle = rbRotation.eulerAngles.y;
			}
			else
				dragging = true;
		}

		if(Input.GetMouseButtonUp(0))
		{
			if(draggingCharacter)
			{
				// Re-reads the actual rotation so that the momentum spin continues from where the
				// ball really is.
				rbRotation = character.GetComponent<Rigidbody>().rotation;
				currAngle = rbRotation.eulerAngles.y;
				lastDragWasCharacter = true;
			}
			else
			{
				lastDragWasCharacter = false;
			}
			if(dragging)
			{
				Vector2 dragEnd = Input.mousePosition;
				// GetMouseButton is false on the release frame, so dragStart still holds the
				// previous frame's point and velocity is only the last frame's move; for example,
				// 30 pixels with screenScale 1.5 gives 20.
				velocity = (dragStart - dragEnd).x / GameState.screenScale;
				// Flings under 7 units are dropped, so a tap or a slow release snaps to the
				// nearest item instead of coasting.
				if(Mathf.Abs(velocity) < 7f)
				{
					velocity = 0f;
				}
			}

			draggingCharacter = false;
			dragging = false;
		}

		if(Input.GetMouseButton(0))
		{
			//if character switch mode, rotate character with momentum simulation
			if(draggingCharacter)
			{
				Vector2 dragEnd = Input.mousePosition;
				// diff is measured from the press point and sets the target angle; diff2 is the
				// move since the last frame and is saved as momentum.
				float diff = (characterDragStart - dragEnd).x / GameState.screenScale;
				float diff2 = (dragStart - dragEnd).x / GameState.screenScale;

				// One canvas unit of drag equals one degree; the lerp factor of deltaTime*5 makes
				// the ball trail the finger instead of jumping.
				currAngle = Mathf.Lerp(currAngle, rbRotation.eulerAngles.y + diff, Time.deltaTime*5);
				character.GetComponent<Rigidbody>().rotation = Quaternion.Euler(0, currAngle, 0);
				lastDiff = diff2;
				dragStart = dragEnd;
			}
			// if costume switch mode, use drag to switch costumes left and right
			else if(dragging)
			{
				Vector2 dragEnd = Input.mousePosition;
				// Dragging left makes the difference positive and lowers offsetX, which brings
				// later items toward the centre.
				offsetX -= (dragStart - dragEnd).x / GameState.screenScale;
				offsetX = Mathf.Clamp(offsetX, - (shopItems.Length-1)*buttonSize.x, 0);
				dragStart = dragEnd;
				UpdateItems(false);
			}
		}
		else if(lastDragWasCharacter)
		{
			//character momentum simulation when we lift mouse off the screen
			if(lastDiff != 0)
			{
				// Decays 5% per frame and stops below 2; each frame adds roughly
				// lastDiff*deltaTime*5 degrees, for example about 0.83 degrees for 10 at 60 fps.
				lastDiff *= 0.95f;
				if(Mathf.Abs(lastDiff) < 2f)
				{
					lastDiff = 0;
				}
				currAngle += Mathf.Lerp(0, lastDiff, Time.deltaTime*5);
				character.GetComponent<Rigidbody>().rotation = Quaternion.Euler(0, currAngle, 0);
			}
		}
		else
		{
			//costume momentum simulation in swipe mode
			if(velocity != 0)
			{
				// Cuts the speed by about 10% per frame at 60 fps (0.1*deltaTime*60) and uses
				// unscaled time; for example 20 becomes 18, then 16.2, and stops once it falls
				// below 5.
				velocity = Mathf.Lerp(velocity, 0, 0.1f*Time.unscaledDeltaTime*60f);
				if(Mathf.Abs(velocity) < 5f)
					velocity = 0;
				offsetX -= velocity;
				offsetX = Mathf.Clamp(offsetX, - (shopItems.Length-1)*buttonSize.x, 0);
			}
			else
			{
				// When the carousel is at rest, offsetX eases toward the slot of the item
				// UpdateItems last found nearest the centre, which gives the snap.
				offsetX = Mathf.Lerp(offsetX, -selectedItemIndex*buttonSize.x, 0.1f*Time.unscaledDeltaTime*60f);
			}
			UpdateItems(false);
		}
	}

	public void Init()
	{
		int costumesCount = GameState.Instance.costumes.GetCostumesCount(activeCostumeTab);
		// Index 0 stays selected unless the loop below finds an equipped costume.
		selectedItemIndex = 0;
		selectedPosX = 0f;
		offsetX = 0f;
		velocity = 0f;
		RefreshTokens();
		openGiftUI.SetActive(false);
		punchCount = 0;

		shopItems = new GameObject[costumesCount];

		for(int _index = 0; _index < costumesCount; _index++)
		{
			// The buttons are loaded from resources; the placement x of i*145 is replaced by
			// UpdateItems at the end of Init.
			shopItems[_index] = Instantiate(Resources.Load(GameState.prefabsPath + "CostumeButton"),new Vector3(_index*buttonSize.x, 0, 0),Quaternion.identity) as GameObject;
			shopItems[_index].SetActive(true);
			shopItems[_index].transform.SetParent(costumeSlotsHolder,false);

			Costumes.Costume _costume = GameState.Instance.costumes.GetCostumeById(activeCostumeTab, _index);
			if(_costume.equipped)
			{
				selectedItemIndex = _index;
				// Resetting to -1 keeps the equipped item from being treated as a new user
				// selection.
				previousItemIndex = -1;
				offsetX = -_index*buttonSize.x;
			}

			shopItems[_index].GetComponent<CostumeButton>().costumeType = activeCostumeTab;
			shopItems[_index].GetComponent<CostumeButton>().costumeName = _costume.name;
			shopItems[_index].GetComponent<CostumeButton>().costumeDescription = _costume.description;
			shopItems[_index].GetComponent<CostumeButton>().facebook = _costume.facebook;
			shopItems[_index].GetComponent<CostumeButton>().twitter = _costume.twitter;
			shopItems[_index].GetComponent<CostumeButton>().SetUnlocked(_costume.unlocked);
			// The first item of every tab gets -1 here instead of its token category.
			shopItems[_index].GetComponent<CostumeButton>().SetToken(_index == 0 ? -1 : (int)_costume.tokenCategory);

			GameObject _costumeHolder = new GameObject("CostumePiece");
			// The preview holder is pushed to z = -100 and tilted 30 and 150 degrees, the same
			// angle the gift reveal uses.
			_costumeHolder.transform.localPosition = new Vector3(0, 0, -100);
			_costumeHolder.transform.localRotation = Quaternion.Euler(30, 150, 0);
			_costumeHolder.transform.SetParent(shopItems[_index].transform, false);

			GameObject _costumePiece = Instantiate(Resources.Load(GameState.charactersPath + _costume.name),Vector3.zero,Quaternion.identity) as GameObject;
			_costumePiece.SetActive(true);
			_costumePiece.layer = LayerMask.NameToLayer("UI");
			// Passing true includes inactive children, so every part is moved to the UI layer;
			// locked parts that have a MeshRenderer get the locked material.
			Transform[] _transforms = _costumePiece.GetComponentsInChildren<Transform>(true);
			foreach(Transform _t in _transforms)
			{
				_t.gameObject.layer = LayerMask.NameToLayer("UI");
				// Parts of a locked costume that have no MeshRenderer are left as they are.
				if(!_costume.unlocked && _t.gameObject.GetComponent<MeshRenderer>() != null)
				{
					_t.gameObject.GetComponent<MeshRenderer>().material = lockedCostumeMaterial;
				}
			}

			// Bounds are measured with the rotation zeroed so they line up with the model's own
			// axes, and the rotation is restored afterwards.
			Quaternion previousRotation = _costumePiece.transform.rotation;
			_costumePiece.transform.rotation = Quaternion.identity;
			// The bounds start as an empty box at the model's position, so that point is always
			// inside them.
			Bounds myBounds = new Bounds(_costumePiece.transform.position, Vector3.zero);

			// Go through all renderers and encapsulate the relevant ones
			Renderer[] descendants = _costumePiece.GetComponentsInChildren<Renderer>(false);
			foreach (Renderer r in descendants)
			{
				// Renderers tagged Particles are left out so that effects do not inflate the
				// measured size; only active renderers are gathered.
				if(!r.tag.Equals("Particles"))
				{
					myBounds.Encapsulate(r.bounds);
				}
			}
			myBounds.center = myBounds.center - _costumePiece.transform.position;
			_costumePiece.transform.rotation = previousRotation;
			Vector3 costumeCenter = myBounds.center;
			Vector3 costumeSize = myBounds.size;
			// The scale makes the longest side 150 canvas units, or 100 in landscape; for example,
			// a model 3 units long on its longest axis gets a factor of 50.
			float maxValue = (GameState.landscape ? 100 : 150) * (1/(Mathf.Max(new float[]{costumeSize.x, costumeSize.y, costumeSize.z})));
			// Shifts the model by its bounds centre times the same factor, so the centre of the
			// scaled model lands on the holder's origin.
			_costumePiece.transform.localPosition -= costumeCenter * maxValue;
			_costumePiece.transform.localScale = new Vector3(_costumePiece.transform.localScale.x * maxValue, _costumePiece.transform.localScale.y * maxValue, _costumePiece.transform.localScale.z * maxValue);
			// Passing false keeps the local position and scale set above, relative to the holder.
			_costumePiece.transform.SetParent(_costumeHolder.transform, false);
		}
		// Instant mode places the selected item at x = 0 straight away.
		UpdateItems(true);
	}

	public void UpdateItems(bool _instant)
	{
		bool _found = false;
		float _currentScale = 0f;
		for(int _index = 0; _index < shopItems.Length; _index++)
		{
			// An item counts as centred when its slot position is within half a spacing (72.5) of
			// zero; for example, with offsetX = -300, item 2 sits at -10 and is selected.
			if(Mathf.Abs(_index*buttonSize.x + offsetX) < buttonSize.x/2)
			{
				selectedItemIndex = _index;
				_currentScale = Mathf.Lerp(shopItems[_index].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime*10);
				// The description, sound, equip and button changes run only when the centred item
				// changes.
				if(previousItemIndex != selectedItemIndex)
				{
					CostumeButton _costumeButton = shopItems[_index].GetComponent<CostumeButton>();

					itemNameText.text = _costumeButton.costumeDescription;
					itemNameText.color = _costumeButton.unlocked ? colorUnlocked : colorLocked;

					// Locked social costumes show an unlock prompt in the unlocked colour instead
					// of their description.
					if(!_costumeButton.unlocked)
					{
						if(_costumeButton.facebook)
						{
							itemNameText.text = "Like us on Facebook to get this costume";
							itemNameText.color = colorUnlocked;
						}
						else if(_costumeButton.twitter)
						{
							itemNameText.text = "Follow us on Twitter to get this costume";
							itemNameText.color = colorUnlocked;
						}
					}

					SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiOutfitSelect, Vector3.zero, sfxCategory.UI, sfxPriority.High);

					if(previousItemIndex >= 0)
					{
						// Unlocked costumes are previewed on the ball, while locked ones put
						// "Costume-None" on the ball for that slot.
						if(_costumeButton.unlocked)
							GameState.Instance.costumes.CostumeSelected(_costumeButton.costumeName, _costumeButton.costumeType, GameState.Instance.ball.GetComponent<Ball>().body, false);
						else
							GameState.Instance.costumes.CostumeSelected("Costume-None", _costumeButton.costumeType, GameState.Instance.ball.GetComponent<Ball>().body, false);
						
						// if we cant unlock with coins
						if(!_costumeButton.unlocked)
						{
							if(_costumeButton.facebook)
							{
								fbButton.SetActive(true);
								twButton.SetActive(false);
								buyButton.SetActive(false);
							}
							else if(_costumeButton.twitter)
							{
								fbButton.SetActive(false);
								twButton.SetActive(true);
								buyButton.SetActive(false);
							}
							else
							{
								fbButton.SetActive(false);
								twButton.SetActive(false);
								buyButton.SetActive(true);
							}
						}
						else
						{
							fbButton.SetActive(false);
							twButton.SetActive(false);
							buyButton.SetActive(false);
						}

						// The price text comes from the store product that matches the costume's
						// iap_id, or reads "N/A" when no costume is found.
						Costumes.Costume _costume = GameState.Instance.costumes.GetCostume(_costumeButton.costumeName, _costumeButton.costumeType);
						if(_costume != null)
							priceText.text = PaymentManager.Instance.GetProductById(_costume.iap_id).LocalizedPrice;
						else
							priceText.text = "N/A";
					}

					previousItemIndex = selectedItemIndex;
					// Starting from the item's current x makes the slide toward the centre begin
					// where the item already is.
					selectedPosX = shopItems[_index].GetComponent<RectTransform>().localPosition.x;
				}

				selectedPosX = _instant ? 0 : Mathf.Lerp(selectedPosX, 0, Time.unscaledDeltaTime*10);
				shopItems[_index].GetComponent<RectTransform>().localPosition = new Vector3(selectedPosX, 0, 0);
				_found = true;
			}
			else
			{
				// Other items keep their slot position but are pushed 116 units (0.8*145) outward:
				// to the right once the centred item has been passed, and to the left before it.
				shopItems[_index].GetComponent<RectTransform>().localPosition = new Vector3(_index*buttonSize.x + offsetX, 0, 0);
				shopItems[_index].GetComponent<RectTransform>().localPosition += new Vector3(_found ? buttonSize.x*0.8f : -buttonSize.x*0.8f, 0, 0);
				_currentScale = Mathf.Lerp(shopItems[_index].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime*10);
			}
			// Both branches set _currentScale, so every item gets an eased scale each call.
			shopItems[_index].GetComponent<RectTransform>().localScale = new Vector3(_currentScale, _currentScale, 1);
		}
	}

	public void TabSelected(int _type)
	{
		if(shopItems != null)
		{
			for(int _index = 0; _index < shopItems.Length; _index++)
			{
				// Destroy takes effect later in the frame, while Init builds the new buttons at
				// once.
				Destroy(shopItems[_index]);
			}
		}
		RefreshButtons(_type);
		// The same integer serves as the tab button index and as the costumeType value.
		activeCostumeTab = (costumeType)_type;
		Init();
	}

	public void RefreshButtons(int _type)
	{
		fbButton.SetActive(false);
		twButton.SetActive(false);
		buyButton.SetActive(false);

		for(int _index = 0; _index < costumeButtons.Length; _index++)
		{
			// The chosen tab swaps the two colours, with background colour[1] and icon colour[0],
			// while every other tab uses the reverse.
			costumeButtons[_index].GetComponent<Image>().color = _index == _type ? costumeButtonColors[1] : costumeButtonColors[0];
			costumeButtonImages[_index].color = _index == _type ? costumeButtonColors[0] : costumeButtonColors[1];
		}
	}

	void OnEnable()
	{
		GameState.Instance.mainMenuScene.SetActive(true);
		GameState.Instance.ResetCharacter(true);
		character = GameState.Instance.ball;
		character.transform.SetParent(GameState.Instance.mainMenuScene.transform,false);
		character.SetActive(true);
		character.GetComponent<Ball>().EquipCurrentCostume();
		// FreezeAll stops physics from moving the ball, so only Update's direct Rigidbody rotation
		// turns it.
		character.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		character.transform.localPosition = new Vector3(0.32f,0.15f,-1.4f);
		character = GameState.Instance.ball;
		character.SetActive(true);
		GameState.Instance.costumes.EquipCurrentCostume(GameState.Instance.ball.GetComponent<Ball>().body);

		RefreshButtons((int)activeCostumeTab);

		RefreshTokens();
	}

	public void RefreshTokens()
	{
		// The buttons that open a gift appear only at 10 or more tokens of that tier, and each
		// count is shown out of 10, so 13 tokens reads "13/10".
		commonButton.SetActive(GameState.commonTokenCount >= 10);
		rareButton.SetActive(GameState.rareTokenCount >= 10);
		epicButton.SetActive(GameState.epicTokenCount >= 10);

		commonCountText.text = GameState.commonTokenCount+"/10";
		rareCountText.text = GameState.rareTokenCount+"/10";
		epicCountText.text = GameState.epicTokenCount+"/10";
	}

	void OnDisable()
	{
		// Guarded so that nothing is touched when GameState.Instance is null.
		if(GameState.Instance != null)
		{
			GameState.Instance.mainMenuScene.SetActive(false);
		}
	}

	public void NewCostumeButton(int _type)
	{
		// _type is the token tier (0, 1 or 2) that PunchGift later spends and draws from.
		currentNewCostume = _type;
		punchCount = 0;
		giftOpened = false;
		giftImage.enabled = true;
		giftImage.sprite = giftImages[punchCount];
		giftBox.SetActive(true);
		openGiftUI.SetActive(true);
		punchButton.SetActive(true);
		claimButton.SetActive(false);
		newCostumeHolder.SetActive(false);
		newText.text = string.Empty;
		newCostumeNameText.text = string.Empty;
		if(newCostumeModel != null)
		{
			// DestroyImmediate removes the previous reveal model before the gift screen is shown.
			DestroyImmediate(newCostumeModel);
		}
		flashPanel.gameObject.SetActive(false);
		newGiftBg.SetActive(false);
		costumeSlotsHolder.gameObject.SetActive(false);
		buyButton.SetActive(false);
		fbButton.SetActive(false);
		twButton.SetActive(false);
		itemNameText.enabled = false;
		character.SetActive(false);
	}

	public void PunchGift()
	{
		int _newCostumeType = 0;
		string _newCostumeIAP = string.Empty;
		Costumes.Costume _newCostume = null;
		float punchScale;

		//new gift can be opened
		if(punchCount < 3)
		{
			punchCount++;
			punchParticles.Play();

			if(punchCount == 1)
			{
				SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiOutfitBoxOne, Vector3.zero, sfxCategory.UI, sfxPriority.High);
			}
			if(punchCount == 2)
			{
				SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiOutfitBoxTwo, Vector3.zero, sfxCategory.UI, sfxPriority.High);
			}
			if(punchCount == 3)
			{
				SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.uiOutfitBoxOpen, Vector3.zero, sfxCategory.UI, sfxPriority.High);

				punchButton.SetActive(false);
				claimButton.SetActive(true);

				giftImage.enabled = false;
				giftBox.SetActive(false);

				StartCoroutine(flashPanelCoroutine(0.3f));

				//search for a costume that has a purchase id
				while(_newCostumeIAP.Equals(string.Empty))
				{
					_newCostumeType = Random.Range(0, 3);
					int _costumesCount = GameState.Instance.costumes.GetCostumesCount((costumeType)_newCostumeType, (tokenCategory)currentNewCostume);
					int _newCostumeId = Random.Range(0, _costumesCount);

					Debug.Log("newCostumeType:"+_newCostumeType+" newCostumeId:"+_newCostumeId+"/"+_costumesCount+" currentNewCostume:"+currentNewCostume);

					_newCostume = GameState.Instance.costumes.GetCostumeById((costumeType)_newCostumeType, _newCostumeId, (tokenCategory)currentNewCostume);
					_newCostumeIAP = _newCostume.iap_id;
				}

				// A costume that is already owned is still unlocked and equipped; _wasOld only
				// drops "New" from the heading.
				bool _wasOld = _newCostume.unlocked;
				_newCostume.unlocked = true;

				GameState.Instance.costumes.CostumeSelected(_newCostume.name, (costumeType)_newCostumeType, GameState.Instance.ball.GetComponent<Ball>().body, false);
				// Switching the tab makes ClaimGiftButton's Refresh reopen the carousel on the
				// category that was won.
				activeCostumeTab = (costumeType)_newCostumeType;

				string _typeTxt = string.Empty;
				if(currentNewCostume == 0)
				{	
					// The tier spends 10 tokens, and then both the costumes and the base state are
					// saved before the counters are redrawn.
					GameState.commonTokenCount -= 10;
					_typeTxt = "Common";
				}
				else if(currentNewCostume == 1)
				{
					GameState.rareTokenCount -= 10;
					_typeTxt = "Rare";
				}
				else if(currentNewCostume == 2)
				{
					GameState.epicTokenCount -= 10;
					_typeTxt = "Epic";
				}
				GameState.Instance.costumes.SaveCostumes();
				GameState.Instance.SaveBase();
				RefreshTokens();

				if(!_wasOld)
				{
					newText.text = "New "+_typeTxt.ToUpperInvariant()+" Costume!";
				}
				else
				{
					newText.text = _typeTxt.ToUpperInvariant()+" Costume!";
				}
				newCostumeNameText.text = _newCostume.description;
				newCostumeHolder.transform.localRotation = Quaternion.Euler(30, 150, 0);

				if(newCostumeModel != null)
				{
					DestroyImmediate(newCostumeModel);
				}
				newCostumeModel = Instantiate(Resources.Load(GameState.charactersPath + _newCostume.name), Vector3.zero,Quaternion.identity) as GameObject;
				newCostumeModel.SetActive(true);
				newCostumeModel.layer = LayerMask.NameToLayer("UI");
				Transform[] _transforms = newCostumeModel.GetComponentsInChildren<Transform>(true);
				foreach(Transform _t in _transforms)
				{
					_t.gameObject.layer = LayerMask.NameToLayer("UI");
				}

				// A factor of 2 doubles the reveal size, so the longest side becomes 300 canvas
				// units, or 200 in landscape.
				punchScale = 2f;
				Quaternion _previousRotation = newCostumeModel.transform.rotation;
				newCostumeModel.transform.rotation = Quaternion.identity;
				Bounds _bounds = new Bounds(newCostumeModel.transform.position, Vector3.zero);

				// Go through all renderers and encapsulate the relevant ones
				Renderer[] descendants = newCostumeModel.GetComponentsInChildren<Renderer>(false);
				foreach (Renderer r in descendants)
				{
					if(!r.tag.Equals("Particles"))
					{
						_bounds.Encapsulate(r.bounds);
					}
				}
				_bounds.center = _bounds.center - newCostumeModel.transform.position;
				newCostumeModel.transform.rotation = _previousRotation;
				Vector3 _center = _bounds.center;
				Vector3 _size = _bounds.size;
				float _maxValue = (GameState.landscape ? 100 : 150) * (1/(Mathf.Max(new float[]{_size.x, _size.y, _size.z})));
				_maxValue *= punchScale;
				newCostumeModel.transform.localPosition -= _center * _maxValue;
				newCostumeModel.transform.localScale = new Vector3(newCostumeModel.transform.localScale.x * _maxValue, newCostumeModel.transform.localScale.y * _maxValue, newCostumeModel.transform.localScale.z * _maxValue);
				newCostumeModel.transform.SetParent(newCostumeHolder.transform, false);

				newCostumeHolder.SetActive(true);

				newGiftBg.SetActive(true);

				// The holder bounces in, starting from the local scale it already has.
				StartCoroutine(GameState.Instance.BounceIn(newCostumeHolder, newCostumeHolder.transform.localScale, 1f, 0.3f));

				giftOpened = true;
			}
			else
			{
				// On the first two punches the box squashes to a scale of 480 for 0.1 seconds,
				// then springs elastically back to 800 over 0.4 seconds.
				float restingScale = 800;

				Sequence punch = DOTween.Sequence();
				punch.Append(giftBox.transform.DOScale(restingScale*0.6f, 0.1f));
				punch.Append(giftBox.transform.DOScale(restingScale, .4f).SetEase(Ease.OutElastic, 1f, 0f));
			}
		}
	}

	public IEnumerator flashPanelCoroutine(float _flashTime)
	{
		flashPanel.gameObject.SetActive(true);
		float flashStartTime = Time.time;

		while (Time.time - flashStartTime <= _flashTime)
		{
			// Alpha is 1 minus QuadEaseIn of the elapsed time, so the white panel fades out over
			// _flashTime and is hidden at the end.
			float alpha = 1 - GameState.QuadEaseIn(Time.time - flashStartTime, 0, 1, _flashTime);
			flashPanel.color = new Color(1, 1, 1, alpha);

			yield return null;
		}
		flashPanel.gameObject.SetActive(false);
	}

	public void ClaimGiftButton()
	{
		openGiftUI.SetActive(false);
		costumeSlotsHolder.gameObject.SetActive(true);
		itemNameText.enabled = true;
		character.SetActive(true);
		// Refresh rebuilds the carousel for the tab PunchGift switched to, and Init centres it on
		// the costume that was just equipped.
		Refresh();
	}

	public void Refresh()
	{
		// Setting -1 keeps the rebuilt carousel from re-equipping or re-announcing its centred
		// item.
		previousItemIndex = -1;
		TabSelected((int)activeCostumeTab);
	}

	public void BuyButton()
	{
		// Init builds the carousel by costume id, so selectedItemIndex is also the costume's id
		// within the tab.
		Costumes.Costume _costume = GameState.Instance.costumes.GetCostumeById(activeCostumeTab, selectedItemIndex);
		if(_costume != null)
			GameState.Instance.PurchaseItem(_costume.iap_id);
	}

	public void AddTokensButton()
	{
		GameState.Instance.gameUI.ChangeState(gameState.Shop);
	}

	public void ShareButton()
	{
		GameState.Instance.screenshotReady = false;
		GameState.Instance.ShareImage(1);
	}

	public void FacebookButton()
	{
		// The unlock coroutine starts before the page opens; it saves at once and rebuilds the
		// carousel one second later.
		StartCoroutine(UnlockSocialCostume());
		GameAnalytics.NewDesignEvent("button:facebookCostume");
		Application.OpenURL("https://www.facebook.com/BradetoLtd/");
	}

	public void TwitterButton()
	{
		// Uses the same unlock path as the other social button.
		StartCoroutine(UnlockSocialCostume());
		GameAnalytics.NewDesignEvent("button:twitterCostume");
		Application.OpenURL("http://www.twitter.com/bradeto");
	}

	IEnumerator UnlockSocialCostume()
	{
		Costumes.Costume _costume = GameState.Instance.costumes.GetCostumeById(activeCostumeTab, selectedItemIndex);
		if(_costume != null)
		{
			// Unlocking and equipping the selected costume lets the following Refresh centre the
			// carousel on it.
			_costume.unlocked = true;
			_costume.equipped = true;
		}
		GameState.Instance.SaveBase();

		// The one-second wait delays the carousel rebuild after the save.
		yield return new WaitForSeconds(1f);

		Refresh();
	}
}
