/*
 * The place for LitJson exporters and importers that events need beyond LitJson's own. There are
 * none at present: events, their records (GameEventWrapper) and the return events are mapped by
 * their public fields, and LitJson 0.19 already converts the numbers they hold (JSON int to
 * long, uint and float; JSON double to float).
 */
namespace MidaVel.Plugin.Backend
{
    public static class LitJsonEventExtensions
    {
        public static void Initialize()
        {
        }
    }
}
