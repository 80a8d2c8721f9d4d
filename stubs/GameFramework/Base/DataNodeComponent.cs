/*
 * Stand-in for UnityGameFramework.Runtime's DataNodeComponent: variables kept by dotted path.
 */
using System.Collections.Generic;
using GameFramework;

namespace UnityGameFramework.Runtime
{
    public sealed class DataNodeComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, Variable> _data = new Dictionary<string, Variable>();

        public T GetData<T>(string path) where T : Variable
        {
            return _data.TryGetValue(path, out var data) ? data as T : null;
        }

        public Variable GetData(string path)
        {
            return _data.TryGetValue(path, out var data) ? data : null;
        }

        public void SetData<T>(string path, T data) where T : Variable
        {
            _data[path] = data;
        }

        public void RemoveNode(string path)
        {
            var prefix = path + ".";
            var keys = new List<string>(_data.Keys);
            foreach (var key in keys)
            {
                if (key == path || key.StartsWith(prefix))
                {
                    _data.Remove(key);
                }
            }
        }

        public void Clear()
        {
            _data.Clear();
        }
    }
}
