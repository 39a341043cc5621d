using UnityEngine;
using UnityEngine.UI;


public class ConnectSliderToScrollRect : MonoBehaviour
{
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private ScrollRect scrollRect;

    /// <summary>
    /// Called by Unity.
    /// </summary>
    private void Awake()
    {
        slider.onValueChanged.AddListener(UpdateScrollRect);
        scrollRect.onValueChanged.AddListener(UpdateSlider);
    }

    /// <summary>
    /// Sets the vertical normalized position of the ScrollRect component to match the value of the Slider component.
    /// </summary>
    /// <param name="position">The value of the Slider component.</param>
    public void UpdateScrollRect(float position)
    {
        scrollRect.verticalNormalizedPosition = position;
    }

    /// <summary>
    /// Sets the normalized value of the Slider component to match the vertical position of the ScrollRect component.
    /// </summary>
    /// <param name="position">The position of the ScrollRect component.</param>
    public void UpdateSlider(Vector2 position)
    {
        slider.normalizedValue = position.y;
    }
}
