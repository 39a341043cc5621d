/*
 * Writes one object of type T as JSON.
 */
namespace MidaVel.Plugin.LitJson
{
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
