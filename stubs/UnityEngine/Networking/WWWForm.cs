// Stand-in for UnityEngine.WWWForm: nothing adds fields to a form here, so it posts an empty
// application/x-www-form-urlencoded body.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = "application/x-www-form-urlencoded"
        };

        public byte[] data => Array.Empty<byte>();
    }
}
