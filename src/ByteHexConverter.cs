/*
 * Newtonsoft converter that writes a byte as a hexadecimal literal, e.g. 0x5A, the form the
 * protocol's head codes are written in. Newtonsoft's reader takes such a literal as an integer, so
 * reading takes it back as an integer.
 */
using System;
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
            return Convert.ToByte(reader.Value);
        }
    }
}
