/*
 * Newtonsoft converter that writes a byte array as a JSON array of hexadecimal literals, e.g.
 * [0x0A,0xFF]. Newtonsoft's reader accepts such literals as integers and reads an integer array
 * into a byte array, so a file written with this converter also reads back without it (as
 * ExecuteCaseComponent does with exported command files). Reading takes such an array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SolraDor
{
    public sealed class ByteArrayHexConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(byte[]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteStartArray();
            foreach (byte b in (byte[])value)
            {
                writer.WriteRawValue("0x" + b.ToString("X2"));
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;
                case JsonToken.StartArray:
                    var bytes = new List<byte>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        bytes.Add(Convert.ToByte(reader.Value));
                    }
                    return bytes.ToArray();
                default:
                    throw new JsonSerializationException($"Unexpected token '{reader.TokenType}' when reading a byte array.");
            }
        }
    }
}
