/*
 * Stand-in for UnityGameFramework.Runtime's variable types, kept in FSM data, with
 * implicit conversions to and from their values.
 */
using GameFramework;

namespace UnityGameFramework.Runtime
{
    public sealed class VarBoolean : Variable<bool>
    {
        public static implicit operator VarBoolean(bool value) => new VarBoolean { Value = value };
        public static implicit operator bool(VarBoolean value) => value.Value;
    }

    public sealed class VarInt32 : Variable<int>
    {
        public static implicit operator VarInt32(int value) => new VarInt32 { Value = value };
        public static implicit operator int(VarInt32 value) => value.Value;
    }

    public sealed class VarString : Variable<string>
    {
        public static implicit operator VarString(string value) => new VarString { Value = value };
        public static implicit operator string(VarString value) => value.Value;
    }
}
