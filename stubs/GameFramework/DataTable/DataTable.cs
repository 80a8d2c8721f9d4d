/*
 * Stand-in for GameFramework.DataTable and UnityGameFramework.Runtime's DataTableComponent and
 * DataRowBase. ReadData loads the table's text asset and hands every line that is neither empty nor
 * a `#` comment to a new row's ParseDataRow; rows are kept by id. Completion is reported with
 * LoadDataTableSuccess/FailureEventArgs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.DataTable
{
    public interface IDataRow
    {
        int Id { get; }
        bool ParseDataRow(string dataRowString, object userData);
    }

    public abstract class DataTableBase
    {
        protected DataTableBase(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; }
        public abstract Type Type { get; }

        public abstract void ReadData(string dataTableAssetName, int priority, object userData);
    }

    public interface IDataTable<T> where T : IDataRow
    {
        T GetDataRow(int id);
        T GetDataRow(Predicate<T> condition);
        T[] GetAllDataRows();
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class DataRowBase : IDataRow
    {
        public abstract int Id { get; }

        public virtual bool ParseDataRow(string dataRowString, object userData)
        {
            Log.Warning("Not implemented ParseDataRow(string dataRowString, object userData).");
            return false;
        }
    }

    internal sealed class DataTable<T> : DataTableBase, IDataTable<T> where T : class, IDataRow, new()
    {
        private readonly Dictionary<int, T> _rows = new Dictionary<int, T>();

        public DataTable(string name) : base(name)
        {
        }

        public override Type Type => typeof(T);

        public T GetDataRow(int id) => _rows.TryGetValue(id, out var row) ? row : null;

        /// <summary>
        /// A null condition gives a NullReferenceException on the first row here, or null for an
        /// empty table, while GameFramework throws GameFrameworkException for an invalid condition
        /// before searching.
        /// </summary>
        public T GetDataRow(Predicate<T> condition)
        {
            foreach (var row in _rows.Values)
            {
                if (condition(row))
                {
                    return row;
                }
            }

            return null;
        }

        public T[] GetAllDataRows()
        {
            var results = new T[_rows.Count];
            _rows.Values.CopyTo(results, 0);
            return results;
        }

        public override void ReadData(string dataTableAssetName, int priority, object userData)
        {
            var resourceComponent = GameEntry.GetComponent<ResourceComponent>();
            resourceComponent.LoadAsset(dataTableAssetName, typeof(TextAsset), priority, new LoadAssetCallbacks(
                (assetName, asset, duration, data) =>
                {
                    string errorMessage = null;
                    try
                    {
                        if (!ParseData(((TextAsset)asset).text, data))
                        {
                            errorMessage = Utility.Text.Format("Parse data table '{0}' failure.", assetName);
                        }
                    }
                    catch (Exception exception)
                    {
                        errorMessage = Utility.Text.Format("Parse data table '{0}' failure with exception '{1}'.", assetName, exception);
                    }

                    if (errorMessage != null)
                    {
                        Fail(assetName, errorMessage, data);
                        return;
                    }

                    EventComponent.FireEvent(this, new LoadDataTableSuccessEventArgs { DataTableAssetName = assetName, Duration = duration, UserData = data });
                },
                (assetName, status, errorMessage, data) => Fail(assetName, errorMessage, data)), userData);
        }

        private bool ParseData(string dataTableString, object userData)
        {
            using var reader = new StringReader(dataTableString);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }

                var row = new T();
                if (!row.ParseDataRow(line, userData))
                {
                    return false;
                }

                if (_rows.ContainsKey(row.Id))
                {
                    Log.Warning("Already exist '{0}' in data table '{1}'.", row.Id, Type.FullName);
                    return false;
                }

                _rows.Add(row.Id, row);
            }

            return true;
        }

        private void Fail(string assetName, string errorMessage, object userData)
        {
            Log.Warning("Load data table '{0}' failure, error message '{1}'.", assetName, errorMessage);
            EventComponent.FireEvent(this, new LoadDataTableFailureEventArgs { DataTableAssetName = assetName, ErrorMessage = errorMessage, UserData = userData });
        }
    }

    public sealed class DataTableComponent : GameFrameworkComponent
    {
        private readonly List<DataTableBase> _dataTables = new List<DataTableBase>();

        public IDataTable<T> GetDataTable<T>() where T : IDataRow => (IDataTable<T>)GetDataTable(typeof(T), string.Empty);

        public DataTableBase GetDataTable(Type dataRowType, string name)
        {
            foreach (var dataTable in _dataTables)
            {
                if (dataTable.Type == dataRowType && dataTable.Name == (name ?? string.Empty))
                {
                    return dataTable;
                }
            }

            return null;
        }

        public DataTableBase CreateDataTable(Type dataRowType, string name)
        {
            if (GetDataTable(dataRowType, name) != null)
            {
                throw new GameFrameworkException(Utility.Text.Format("Already exist data table '{0}'.", dataRowType.FullName));
            }

            var dataTable = (DataTableBase)Activator.CreateInstance(typeof(DataTable<>).MakeGenericType(dataRowType), name);
            _dataTables.Add(dataTable);
            return dataTable;
        }
    }
}
