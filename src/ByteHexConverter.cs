/*
 * Newtonsoft converter that writes a byte as a hexadecimal literal, e.g. 0x5A, the form the
 * protocol's head codes are written in. Newtonsoft's reader takes such a literal as an integer, so
 * reading accepts an integer or a hexadecimal string.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace SolraDor
{
    public sealed class ByteHexConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(byte);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteRawValue("0x" + ((byte)value).ToString("X2"));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.String
                ? byte.Parse(((string)reader.Value).Replace("0x", string.Empty), NumberStyles.HexNumber)
                : Convert.ToByte(reader.Value);
        }
    }
}
