/*
 * The writer an exporter gets: it writes into the LitJson package's writer.
 */
namespace MidaVel.Plugin.LitJson
{
    public class JsonWriter
    {
        private readonly global::LitJson.JsonWriter writer;

        public JsonWriter(global::LitJson.JsonWriter writer)
        {
            this.writer = writer;
        }

        public void WriteObjectStart()
        {
            writer.WriteObjectStart();
        }

        public void WriteObjectEnd()
        {
            writer.WriteObjectEnd();
        }

        public void WritePropertyName(string name)
        {
            writer.WritePropertyName(name);
        }

        public void Write(string value)
        {
            writer.Write(value);
        }

        public void Write(int value)
        {
            writer.Write(value);
        }
    }
}
