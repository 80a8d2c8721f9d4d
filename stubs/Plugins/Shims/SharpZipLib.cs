/*
 * Shim for SharpZipLib under the namespace the Unity package gives it (Unity.SharpZipLib.Zip): thin
 * wrappers that hand every call on to ICSharpCode.SharpZipLib.Zip from the SharpZipLib package.
 */
using System;

namespace Unity.SharpZipLib.Zip
{
    /// <summary>
    /// Wraps the package's ZipFile, whose Create returns the package type and so cannot be subclassed.
    /// </summary>
    public sealed class ZipFile : IDisposable
    {
        private readonly ICSharpCode.SharpZipLib.Zip.ZipFile _zipFile;

        private ZipFile(ICSharpCode.SharpZipLib.Zip.ZipFile zipFile)
        {
            _zipFile = zipFile;
        }

        public static ZipFile Create(string fileName) => new ZipFile(ICSharpCode.SharpZipLib.Zip.ZipFile.Create(fileName));

        public void BeginUpdate() => _zipFile.BeginUpdate();

        public void Add(string fileName, string entryName) => _zipFile.Add(fileName, entryName);

        public void CommitUpdate() => _zipFile.CommitUpdate();

        public void Dispose() => ((IDisposable)_zipFile).Dispose();
    }

    public class FastZip : ICSharpCode.SharpZipLib.Zip.FastZip
    {
    }
}
