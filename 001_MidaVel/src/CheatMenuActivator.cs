/*
 * Toggles a menu built from a prefab under this object whenever five or more touches are down or
 * the C key is pressed, and shows the console button only while the menu exists. A flag turns one
 * held gesture into a single toggle. A coroutine hides the new menu by scaling it to zero and
 * cycling it off and on over two frames, then restores its scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class CheatMenuActivator : MonoBehaviour
{
    [SerializeField]
    protected GameObject CheatMenuPrefab;

    protected GameObject CheatMenuInstance;

    [SerializeField]
    protected GameObject ConsoleButton;

    bool activationAvailable = true;
    private void Awake()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (Input.touchCount >= 5 || Input.GetKeyDown(KeyCode.C))
        {
            if (activationAvailable)
            {
                if (CheatMenuInstance)
                {
                    Destroy(CheatMenuInstance.gameObject);
                    CheatMenuInstance = null;
                    ConsoleButton.SetActive(false);
                }
                else
                {
                    CheatMenuInstance = Instantiate(CheatMenuPrefab, this.transform);
                    FixLayout();
                    ConsoleButton.SetActive(true);
                }
                activationAvailable = false;
            }
        }
        // Re-arms only after touches drop below five with no C press this frame, so a held gesture
        // does not toggle the menu again on every frame.
        if (Input.touchCount < 5 && !Input.GetKeyDown(KeyCode.C) && activationAvailable == false)
        {
            activationAvailable = true;
        }
    }

    private void FixLayout()
    {
        StartCoroutine(DeactivateAndActivate());
    }

    IEnumerator DeactivateAndActivate()
    {
        CheatMenuInstance.transform.localScale = Vector3.zero;
        yield return null;
        CheatMenuInstance.SetActive(false);
        yield return null;
        CheatMenuInstance.transform.localScale = Vector3.one;
        CheatMenuInstance.SetActive(true);
    }
}
