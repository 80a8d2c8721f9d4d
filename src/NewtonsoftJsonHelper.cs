/*
 * Implements the framework's JSON helper with Newtonsoft.Json. One shared settings object goes to
 * every call, so serialising and parsing use the same converters and culture.
 */
using GameFramework.Utility.Json;
using Newtonsoft.Json;
using UnityEngine;

namespace SolraDor
{
    /// <summary>
    /// 使用 Newtonsoft Json 解析引擎解析 Json
    /// </summary>
    public class NewtonsoftJsonHelper : IJsonHelper
    {
        /// <summary>
        /// Built once and reused. The registered converters apply in both directions. The culture
        /// from GameUtility.EnCultureInfo is used in place of the machine's current culture when
        /// values are formatted and parsed.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings()
        {
            Converters =
            {
                new ByteHexConverter(), 
                new LongHexConverter()
            },
            Culture = GameUtility.EnCultureInfo
        };
        
        /// <summary>
        /// 将对象序列化为 Json 字符串。
        /// </summary>
        /// <param name="obj">要序列化的对象。</param>
        /// <returns>序列化后的 Json 字符串。</returns>
        public string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, SerializerSettings);
        }

        /// <summary>
        /// 将 Json 字符串反序列化为对象。
        /// </summary>
        /// <typeparam name="T">对象类型。</typeparam>
        /// <param name="json">要反序列化的 Json 字符串。</param>
        /// <returns>反序列化后的对象。</returns>
        public T ToObject<T>(string json)
        {
            // Uses the same settings as ToJson, so ToJson output reads back through the same
            // converters.
            return JsonConvert.DeserializeObject<T>(json, SerializerSettings);
        }

        /// <summary>
        /// 将 Json 字符串反序列化为对象。
        /// </summary>
        /// <param name="objectType">对象类型。</param>
        /// <param name="json">要反序列化的 Json 字符串。</param>
        /// <returns>反序列化后的对象。</returns>
        public object ToObject(System.Type objectType, string json)
        {
            return JsonConvert.DeserializeObject(json, objectType, SerializerSettings);
        }
    }
}
