/*
 * Destroys its own GameObject whenever it is enabled; ShowLevelID writes the id of a WordGameLevel
 * payload into the text.
 */
using UnityEngine;
using UnityEngine.UI;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;

public class DebugLevelID : MonoBehaviour
{
    public Text text;

    private void OnEnable()
    {
        Destroy(this.gameObject);
    }

    private void OnDisable()
    {

    }

    void ShowLevelID(object payload)
    {
        text.text = "" + ((WordGameLevel)payload).id;
    }
}
