/*
 * Newtonsoft converter that writes a long as a hexadecimal literal, e.g. 0xFFFF, the form device
 * addresses are written in. Newtonsoft's reader takes such a literal as an integer, so reading
 * takes it back as an integer.
 */
using System;
using Newtonsoft.Json;

namespace SolraDor
{
    public sealed class LongHexConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(long);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteRawValue("0x" + ((long)value).ToString("X"));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return Convert.ToInt64(reader.Value);
        }
    }
}
