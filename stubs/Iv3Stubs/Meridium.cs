// Stand-in for the Meridium data and reflection helpers: DbHelper answers "select * from <table>" and the procedure
// dbo.spGetCategoryUsageCount from the IV3 archive file (a DataSet written with schema) named by ConnectionString.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ImageStoreNET.Classes;

namespace Meridium.Data
{
	public class DbHelper
	{
		private static DbHelper _instance;
		private static readonly Dictionary<string, DataSet> Archives = new Dictionary<string, DataSet>();

		public static DbHelper Instance { get { return _instance ?? (_instance = new DbHelper()); } }

		/// <summary>Path of the archive file.</summary>
		public string ConnectionString { get; set; }

		internal static DataSet LoadArchive(string path)
		{
			if (string.IsNullOrEmpty(path))
				throw new ImageStoreException("No IV3 archive file configured.");
			path = Path.GetFullPath(path);
			lock (Archives)
			{
				DataSet ds;
				if (!Archives.TryGetValue(path, out ds))
				{
					ds = new DataSet();
					ds.ReadXml(path, XmlReadMode.ReadSchema);
					Archives[path] = ds;
				}
				return ds;
			}
		}

		public void PrepareSqlUtil(string sql, bool readOnly, Action<SqlUtil> action)
		{
			Match m = Regex.Match(sql, @"^\s*select\s+\*\s+from\s+(?:dbo\.)?(\w+)\s*;?\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new NotSupportedException("The IV3 stand-in only answers 'select * from <table>': " + sql);
			DataTable table = LoadArchive(ConnectionString).Tables[m.Groups[1].Value];
			if (table == null)
				throw new ImageStoreException("Invalid object name '" + m.Groups[1].Value + "'.");
			action(new SqlUtil(table));
		}

		public void PrepareProcedure(string name, Action<ProcedureCommand> action)
		{
			action(new ProcedureCommand(name, LoadArchive(ConnectionString)));
		}
	}

	public class SqlUtil
	{
		private readonly DataTable _table;
		private int _row = -1;

		internal SqlUtil(DataTable table) { _table = table; }

		private DataRow Row { get { return _table.Rows[_row]; } }
		public bool Read() { return ++_row < _table.Rows.Count; }
		public string GetString(string column) { return Convert.ToString(Row[column]); }
		public int GetInt32(string column) { return Convert.ToInt32(Row[column]); }
		public bool IsDBNull(string column) { return Row.IsNull(column); }
	}

	public class ProcedureParameters : List<SqlParameter>
	{
		public SqlParameter Add(string name, SqlDbType type)
		{
			var p = new SqlParameter(name, type);
			Add(p);
			return p;
		}
		public SqlParameter this[string name] { get { return this.First(p => p.ParameterName == name); } }
	}

	public class ProcedureCommand
	{
		private readonly DataSet _archive;

		internal ProcedureCommand(string name, DataSet archive)
		{
			CommandText = name;
			_archive = archive;
			Parameters = new ProcedureParameters();
		}

		public string CommandText { get; }
		public ProcedureParameters Parameters { get; }

		public int ExecuteNonQuery()
		{
			switch (Regex.Replace(CommandText, @"^dbo\.", "", RegexOptions.IgnoreCase).ToLowerInvariant())
			{
				case "spgetcategoryusagecount":
					int category = Convert.ToInt32(Parameters["@category_id"].Value);
					Parameters["@count"].Value = _archive.Tables["IS_ImageCategories"].Rows.Cast<DataRow>()
						.Where(r => (int)r["Category_id"] == category).Select(r => (int)r["Image_id"]).Distinct().Count();
					return -1;
				default:
					throw new NotSupportedException("The IV3 stand-in has no procedure " + CommandText);
			}
		}
	}
}

namespace Meridium.Lib.Reflection
{
	public static class ReflectionUtil
	{
		/// <summary>Calls the parameterless method, public or not, declared by the type or a base type.</summary>
		public static object InvokeMethod(Type type, string name, object target)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
				if (method != null)
					return method.Invoke(target, null);
			}
			throw new MissingMethodException(type.FullName, name);
		}
	}
}
