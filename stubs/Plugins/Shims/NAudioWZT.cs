/*
 * Shim for NAudio under the namespace the Unity build of it uses (NAudio.Wave.WZT): hands on to
 * NAudio.Wave from the NAudio.Core package.
 */
using System.IO;

namespace NAudio.Wave.WZT
{
    public class WaveFileReader : NAudio.Wave.WaveFileReader
    {
        public WaveFileReader(Stream inputStream) : base(inputStream)
        {
        }
    }
}
