using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace MigrationUI.Data
{
    /// <summary>
    /// Keeps one instance per analysis type for the actions that run later, and writes or reads it
    /// as &lt;type name&gt;.xml in the export path.
    /// </summary>
    public class AnalysisDataStore
    {
        private static readonly AnalysisDataStore _instance = new AnalysisDataStore();
        private readonly Dictionary<Type, AnalysisData> _store = new Dictionary<Type, AnalysisData>();
        private string _exportPath = AppDomain.CurrentDomain.BaseDirectory;

        public static AnalysisDataStore Instance
        {
            get { return _instance; }
        }

        public void SetExportPath(string path)
        {
            _exportPath = path;
        }

        public void Store<T>(T data) where T : AnalysisData
        {
            lock (_store)
                _store[typeof(T)] = data;
        }

        /// <summary>
        /// Null when nothing of the type was stored.
        /// </summary>
        public T Load<T>() where T : AnalysisData
        {
            AnalysisData data;
            lock (_store)
                return _store.TryGetValue(typeof(T), out data) ? (T)data : null;
        }

        /// <summary>
        /// DataContractSerializer, since the analyses hold dictionaries.
        /// </summary>
        public void Export<T>(T data) where T : AnalysisData
        {
            using (var stream = File.Create(ExportFile(typeof(T))))
                new DataContractSerializer(typeof(T)).WriteObject(stream, data);
        }

        /// <summary>
        /// Null when nothing of the type was exported.
        /// </summary>
        public T Import<T>() where T : AnalysisData
        {
            string file = ExportFile(typeof(T));
            if (!File.Exists(file))
                return null;
            using (var stream = File.OpenRead(file))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
        }

        private string ExportFile(Type type)
        {
            return Path.Combine(_exportPath, type.Name + ".xml");
        }
    }
}
