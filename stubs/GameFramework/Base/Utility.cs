/*
 * Stand-in for GameFramework's Utility helpers (Text, Json). The project writes
 * both `using GameFramework.Utility;` + `Text.Format(...)` and `using GameFramework;` +
 * `Utility.Text.Format(...)`. A type GameFramework.Utility cannot share its name with the namespace
 * GameFramework.Utility, so the namespace holds Text and Json.IJsonHelper, and the class Utility
 * sits in the global namespace, where `Utility.Text` finds it from any file.
 */
using System;
using GameFramework.Utility.Json;

namespace GameFramework.Utility
{
    public static class Text
    {
        public static string Format(string format, params object[] args) => string.Format(format, args);
    }
}

namespace GameFramework.Utility.Json
{
    public interface IJsonHelper
    {
        string ToJson(object obj);
        T ToObject<T>(string json);
        object ToObject(Type objectType, string json);
    }
}

public static class Utility
{
    public static class Text
    {
        public static string Format(string format, params object[] args) => GameFramework.Utility.Text.Format(format, args);
    }

    public static class Json
    {
        private static IJsonHelper s_JsonHelper;

        public static void SetJsonHelper(IJsonHelper jsonHelper)
        {
            s_JsonHelper = jsonHelper;
        }

        public static string ToJson(object obj) => Helper.ToJson(obj);
        public static T ToObject<T>(string json) => Helper.ToObject<T>(json);
        public static object ToObject(Type objectType, string json) => Helper.ToObject(objectType, json);

        private static IJsonHelper Helper => s_JsonHelper ?? throw new GameFramework.GameFrameworkException("JSON helper is invalid.");
    }
}
