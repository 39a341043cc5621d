/*
 * Wires the in-game settings button to open the pause popup, holding the click listener only while
 * the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsGame : MonoBehaviour
{
    [SerializeField]
    private Button SettingsButton;
  
    private void Start()
    {        
        
    }

    private void Update()
    {        
        
    }

    private void OnEnable()
    {        
        // Adding the listener here and removing it in OnDisable keeps one listener after repeated
        // enables, so a click never opens the popup twice.
        SettingsButton.onClick.AddListener(OnSettingsClick);        
    }
    private void OnDisable()
    {
        SettingsButton.onClick.RemoveListener(OnSettingsClick);
    }
    
    private void OnSettingsClick()
    {
        PopupUtility.OpenPopup(PopupNames.PausePopup);        
    }
}
