/*
 * The plug-in's JSON entry point, handing on to the LitJson package: objects to JSON and back by
 * their public fields and properties, JSON to a JsonData tree, and custom exporters.
 */
using System;

namespace MidaVel.Plugin.LitJson
{
    public static class JsonMapper
    {
        public static string ToJson(object obj)
        {
            return global::LitJson.JsonMapper.ToJson(obj);
        }

        public static global::LitJson.JsonData ToObject(string json)
        {
            return global::LitJson.JsonMapper.ToObject(json);
        }

        public static T ToObject<T>(string json)
        {
            return global::LitJson.JsonMapper.ToObject<T>(json);
        }

        public static object ToObject(Type type, string json)
        {
            return global::LitJson.JsonMapper.ToObject(json, type);
        }

        public static void RegisterExporter<T>(ExporterFunc<T> exporter)
        {
            global::LitJson.JsonMapper.RegisterExporter<T>((obj, writer) => exporter(obj, new JsonWriter(writer)));
        }
    }
}
