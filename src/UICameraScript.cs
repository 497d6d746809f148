/*
 * Keeps the UI canvas scaling and the shared GameState screen values in step with the device
 * orientation. Awake sets the initial values and applies the layout without notifying the game UI;
 * Update reapplies it and notifies the game UI whenever the orientation changes. Each application
 * sets the CanvasScaler reference resolution and match mode, derives screenScale from it, requests
 * a camera zoom snap and updates the camera's OnPrePostRender.
 */
using UnityEngine;
using UnityEngine.UI;
using PrileZoNetwork;

public class UICameraScript : MonoBehaviour
{
    public GameObject UICanvas;

    private ScreenOrientation previousOrientation;

    private bool previousLandscape;

    private void Awake()
    {
        // screenScale is the shorter screen side over 640, e.g. 1080x1920 gives 1.6875.
        GameState.minScreenLength = Screen.width > Screen.height ? Screen.height : Screen.width;
        GameState.screenScale = GameState.minScreenLength / 640f;

        previousOrientation = Screen.orientation;

        GameState.landscape = Screen.width > Screen.height;
        previousLandscape = GameState.landscape;

        OrientationChanged(false);

        Debug.Log("screen: " + Screen.width + "x" + Screen.height + " scale: " + GameState.screenScale + " GameState.landscape:" + GameState.landscape);
    }

    private void Update()
    {
        CheckOrientation();
    }

    private void CheckOrientation()
    {
        GameState.landscape = Screen.width > Screen.height;

        // Either a new orientation value or a flip in which side is longer triggers a relayout.
        if (previousOrientation != Screen.orientation || previousLandscape != GameState.landscape)
        {
            OrientationChanged(true);

            previousOrientation = Screen.orientation;
            previousLandscape = GameState.landscape;
        }
    }

    private void OrientationChanged(bool _cascadeMessage)
    {
        Debug.Log("OrientationChanged() landscape:" + (Screen.orientation == ScreenOrientation.LandscapeLeft));

        if (Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || GameState.landscape)
        {
            this.UICanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1136, 640);
            this.UICanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }
        else if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown || !GameState.landscape)
        {
            this.UICanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(640, 1136);

            // Portrait matches height (1) only when wider than 640/1136, about 0.5634: 1536x2048
            // (0.75) matches height, 1080x1920 (0.5625) matches width.
            this.UICanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = ((float) Screen.width / Screen.height) > 0.5633803f ? 1 : 0;
        }

        //reset camera zoom for portrait vs landscape
        GameState.Instance.mainCamera.GetComponent<MainCamera>().snapZoom = true;

        GameState.minScreenLength = Screen.width > Screen.height ? Screen.height : Screen.width;

        // With height matching, scale follows height over 1136, so 1536x2048 gives about 1.80.
        if (this.UICanvas.GetComponent<CanvasScaler>().matchWidthOrHeight == 0)
        {
            GameState.screenScale = GameState.minScreenLength / 640f;
        }
        else
        {
            GameState.screenScale = Screen.height / 1136f;
        }

        if (_cascadeMessage)
        {
            GameState.Instance.gameUI.OrientationChanged();
        }

        GameState.Instance.mainCamera.GetComponent<OnPrePostRender>().OrientationChanged();

    }

    
}
