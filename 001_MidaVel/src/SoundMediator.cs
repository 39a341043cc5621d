/*
 * A singleton, created once by Initialize, answers every "ClosePopup" notification by dispatching
 * "Play Button Sound" when a SoundManager exists.
 */
using MidaVel.Plugin.Backend;

public class SoundMediator
{

    public static SoundMediator Instance { get; set; }

    private SoundMediator()
    {
        Notifications.Instance.Register("ClosePopup", PlayCloseSound);
    }

    public static void Initialize()
    {
        if (Instance != null) return;

        Instance = new SoundMediator();
    }

    private void PlayCloseSound(object payload)
    {
        if (SoundManager.Instance != null)
        {
            Notifications.Instance.Dispatch("Play Button Sound", null);
        }
    }
}
