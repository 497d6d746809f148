/*
 * Wobbles a UI element's scale when it is pressed. Awake registers a PointerDown EventTrigger
 * entry that calls Squash, which starts at most one coroutine at a time. The coroutine swings x
 * and y in opposite directions with shrinking amplitude, then restores the resting scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSquash : MonoBehaviour {


    public bool keepStartingScale;

    public Vector3 startingScale = Vector3.one;
    public float duration = 0.5f;
    public float amplitude = 0.2f;
    public float frequency = 2;

    RectTransform rect;
    bool animationRunning;

    Coroutine coroutine;

    void Awake() {
        if (!GetComponent<EventTrigger>()) {
            gameObject.AddComponent<EventTrigger>();
        }

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback = new EventTrigger.TriggerEvent();

        entry.callback.AddListener(SquashDelegate);

        GetComponent<EventTrigger>().triggers.Add(entry);
    }

    // Use this for initialization
    void Start() {
        rect = GetComponent<RectTransform>();
        // Unless keepStartingScale is set, the resting scale is read from the RectTransform,
        // overriding the inspector value.
        if (!keepStartingScale) {
            startingScale = rect.localScale;
        }
    }

    void OnEnable() {

    }

    /// <summary>
    /// Puts the resting scale back so a disabled element isn't left mid-wobble. The coroutine field
    /// is never cleared, so this runs on every disable once a squash has started.
    /// </summary>
    void OnDisable() {
        if (coroutine != null) {
            StopCoroutine(coroutine);
            rect.localScale = startingScale;
            animationRunning = false;
        }
    }

    public void SquashDelegate(BaseEventData baseEvent) {
        Squash();
    }

    public void Squash() {
        if (!animationRunning) {
            animationRunning = true;
            coroutine = StartCoroutine(SquashCoroutine());
        }
    }

    System.Collections.IEnumerator SquashCoroutine() {
        // Unscaled time keeps the wobble running while Time.timeScale is 0.
        float startTime = Time.unscaledTime;

        while (Time.unscaledTime - startTime < duration) {
            float t = (Time.unscaledTime - startTime) / duration;

            // Y has a phase of pi, so it moves opposite to x, and (1 - t) fades both out. Example:
            // with frequency 2 and amplitude 0.2, at t 0.125 x is start + 0.175 and y is start -
            // 0.175. Z is always 1.
            rect.localScale = new Vector3(startingScale.x + Mathf.Sin(2 * Mathf.PI * t * frequency) * amplitude * (1 - t),
                                        startingScale.y + Mathf.Sin(Mathf.PI + 2 * Mathf.PI * t * frequency) * amplitude * (1 - t),
                                        1);

            yield return null;
        }
        rect.localScale = startingScale;
        animationRunning = false;
    }
}
