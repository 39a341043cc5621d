/*
 * Runs a paged tutorial in which slides move horizontally by animating their anchors, with dots
 * marking the current page. Opening the popup resets it to the start slide. Next and previous
 * clamp to the slide range, then start a coroutine that moves the old slide out and the new one in
 * along an animation curve.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MidaVel.PopupMediator;

public class TutorialPopup : Popup
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Button previousButton;

    [Header("Slides")]
    [SerializeField]
    private int startSlide;
    [SerializeField]
    private RectTransform slideParent;
    [SerializeField]
    private RectTransform[] slides;
    [SerializeField]
    private Image[] slideDots;
    [SerializeField]
    private Color activeSlideColor;
    [SerializeField]
    private Color inActiveSlideColor;
    [SerializeField]
    private AnimationCurve transitionCurve;
    [Header("Animation Settings")]
    [SerializeField]
    private float transitionSpeed = 0.5f;


    private int currentIdx = 0;
    private IEnumerator animationRoutine;

    void OnEnable ()
    {
        closeButton.onClick.AddListener(CloseClicked);

        // slideDots is indexed together with slides, so it needs at least as many entries.
        currentIdx = startSlide;
        for(int i = 0; i < slides.Length; i++)
        {
            if(i == currentIdx)
            {
                slides[i].gameObject.SetActive(true);
                // Full-stretch anchors place the slide exactly over its parent.
                slides[i].anchorMin = new Vector2(0, 0);
                slides[i].anchorMax = new Vector2(1, 1);
                slideDots[i].color = activeSlideColor;
            }
            else
            {
                slides[i].gameObject.SetActive(false);
                slideDots[i].color = inActiveSlideColor;
            }
        }
        SetButtonsInteractive(true);
        UpdateButtonVisibility();
    }

    void OnDisable ()
    {
        closeButton.onClick.RemoveListener(CloseClicked);
    }
    void CloseClicked ()
    {
        SoundManager.Instance.PlaySound ("ButtonClick");
        OnCloseClick ();
    }

    public void NextPage ()
    {
        int newIdx = currentIdx+1;
        // On the last slide, clamping returns the current index, which ChangePage ignores.
        newIdx = Mathf.Clamp(newIdx, 0, slides.Length-1);
        ChangePage(newIdx);
    }

    public void PreviousPage ()
    {
        int newIdx = currentIdx-1;
        newIdx = Mathf.Clamp(newIdx, 0, slides.Length-1);
        ChangePage(newIdx);
    }

    void UpdateButtonVisibility ()
    {
        nextButton.gameObject.SetActive(currentIdx < slides.Length-1);
        previousButton.gameObject.SetActive(currentIdx > 0);
    }

    void SetButtonsInteractive(bool interactive)
    {
        nextButton.interactable = interactive;
        previousButton.interactable = interactive;
    }

    public void ChangePage (int idx)
    {
        if(idx == currentIdx) { return; }
        // Only one transition runs at a time; a new one stops the previous coroutine.
        if(animationRoutine != null) { StopCoroutine(animationRoutine); }
        animationRoutine = AnimateSlides(idx);
        StartCoroutine(animationRoutine);
        // currentIdx is already updated here, because StartCoroutine runs the coroutine up to its
        // first yield before returning.
        UpdateButtonVisibility();
    }

    IEnumerator AnimateSlides(int nextIdx)
    {
        SetButtonsInteractive(false);

        RectTransform currentSlide = slides[currentIdx];
        RectTransform nextSlide = slides[nextIdx];

        slideDots[currentIdx].color = inActiveSlideColor;
        slideDots[nextIdx].color = activeSlideColor;

        // Moving forward gives dir 1: the current slide's left anchor goes from 0 to -1, off to
        // the left, and the next slide's goes from 1 to 0.
        int dir = currentIdx > nextIdx ? -1 : 1;
        currentIdx = nextIdx;

        float currentStart = 0;
        float currentEnd = -1f*dir;

        float nextStart = 1f*dir;
        float nextEnd = 0;

        nextSlide.gameObject.SetActive(true);

        nextSlide.anchorMin = new Vector2(nextStart, 0);
        nextSlide.anchorMax = new Vector2(nextEnd, 1);

        // t grows by deltaTime/transitionSpeed, so the move takes transitionSpeed seconds (0.5 by
        // default); LerpUnclamped lets a curve that overshoots 1 push slides past their targets.
        for(float t = 0; t < 1f; t+= Time.deltaTime/transitionSpeed)
        {
            float pos = transitionCurve.Evaluate(t);
            currentSlide.anchorMin = new Vector2(Mathf.LerpUnclamped(currentStart, currentEnd, pos), 0);
            currentSlide.anchorMax = new Vector2(Mathf.LerpUnclamped(currentStart+1, currentEnd+1, pos), 1);

            nextSlide.anchorMin = new Vector2(Mathf.LerpUnclamped(nextStart, nextEnd, pos), 0);
            nextSlide.anchorMax = new Vector2(Mathf.LerpUnclamped(nextStart+1, nextEnd+1, pos), 1);
            yield return null;        
        }
        // Snaps the new slide into its final place, since the loop stops before t reaches exactly
        // 1.
        nextSlide.anchorMin = new Vector2(nextEnd, 0);
        nextSlide.anchorMax = new Vector2(nextEnd+1, 1);
        currentSlide.gameObject.SetActive(false);

        SetButtonsInteractive(true);
    }
}
