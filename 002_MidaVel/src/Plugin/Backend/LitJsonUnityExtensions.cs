/*
 * Teaches LitJson the Unity types the game's JSON holds: the keyframes of the level files'
 * difficulty curve, written as {"time","value","inTangent","outTangent"} as the files have them.
 */
using UnityEngine;

namespace MidaVel.Plugin.Backend
{
    public static class LitJsonUnityExtensions
    {
        public static void Initialize()
        {
            LitJson.JsonMapper.RegisterExporter<Keyframe>((key, writer) =>
            {
                writer.WriteObjectStart();
                writer.WritePropertyName("time");
                writer.Write(key.time);
                writer.WritePropertyName("value");
                writer.Write(key.value);
                writer.WritePropertyName("inTangent");
                writer.Write(key.inTangent);
                writer.WritePropertyName("outTangent");
                writer.Write(key.outTangent);
                writer.WriteObjectEnd();
            });
        }
    }
}
