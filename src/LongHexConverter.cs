/*
 * Newtonsoft converter that writes a long as a hexadecimal literal, e.g. 0xFFFF, the form device
 * addresses are written in. Newtonsoft's reader takes such a literal as an integer, so reading
 * accepts an integer or a hexadecimal string.
 */
using System;
using System.Globalization;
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
            return reader.TokenType == JsonToken.String
                ? long.Parse(((string)reader.Value).Replace("0x", string.Empty), NumberStyles.HexNumber)
                : Convert.ToInt64(reader.Value);
        }
    }
}
