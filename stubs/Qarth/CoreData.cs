// Stand-in for Qarth's save data and data tables (Qarth is not available here): JSON saves, tab-separated tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Qarth
{
    public class DataDirtyRecorder
    {
        private bool m_IsDirty;

        public bool isDirty
        {
            get { return m_IsDirty; }
        }

        public void SetDirty()
        {
            m_IsDirty = true;
        }

        public void ClearDirty()
        {
            m_IsDirty = false;
        }
    }

    public abstract class IDataClass
    {
        private DataDirtyRecorder m_DirtyRecorder;

        internal DataDirtyRecorder dirtyRecorder
        {
            get { return m_DirtyRecorder; }
        }

        public void SetDirtyRecorder(DataDirtyRecorder recorder)
        {
            m_DirtyRecorder = recorder;
        }

        public void SetDataDirty()
        {
            if (m_DirtyRecorder != null)
            {
                m_DirtyRecorder.SetDirty();
            }
        }

        public virtual void InitWithEmptyData()
        {
        }

        public virtual void OnDataLoadFinish()
        {
        }
    }

    // Saved as <persistentDataPath>/<type name>.json (public fields, System.Text.Json).
    public static class DataClassHandler<T> where T : IDataClass, new()
    {
        private static readonly JsonSerializerOptions m_Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        private static T m_Data;

        static DataClassHandler()
        {
            QarthRuntime.AddResetHook(() => m_Data = null);
        }

        public static T data
        {
            get { return m_Data; }
        }

        public static string filePath
        {
            get { return Path.Combine(Application.persistentDataPath, typeof(T).Name + ".json"); }
        }

        public static void Load()
        {
            T loaded = null;
            if (File.Exists(filePath))
            {
                try
                {
                    loaded = JsonSerializer.Deserialize<T>(File.ReadAllText(filePath), m_Options);
                }
                catch (Exception e)
                {
                    Log.e("DataClassHandler: cannot read " + filePath + ": " + e.Message);
                }
            }
            // data is set first: the callbacks below read it back.
            if (loaded == null)
            {
                m_Data = new T();
                m_Data.InitWithEmptyData();
            }
            else
            {
                m_Data = loaded;
            }
            m_Data.OnDataLoadFinish();
        }

        public static void Save()
        {
            if (m_Data == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonSerializer.Serialize(m_Data, m_Options));
            if (m_Data.dirtyRecorder != null)
            {
                m_Data.dirtyRecorder.ClearDirty();
            }
        }
    }

    public delegate void DTableOnParse(byte[] data);

    public class TDTableMetaData
    {
        private readonly DTableOnParse m_OnParse;
        private readonly string m_TableName;

        public TDTableMetaData(DTableOnParse parse, string tableName)
        {
            m_OnParse = parse;
            m_TableName = tableName;
        }

        public string tableName
        {
            get { return m_TableName; }
        }

        public DTableOnParse onParse
        {
            get { return m_OnParse; }
        }
    }

    public static class TableLoader
    {
        public static string configPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "config"); }
        }

        // Reads <AppContext.BaseDirectory>/config/<tableName>.txt for each table and parses it.
        public static void Load(params TDTableMetaData[] tables)
        {
            foreach (TDTableMetaData table in tables)
            {
                string path = Path.Combine(configPath, table.tableName + ".txt");
                if (!File.Exists(path))
                {
                    Log.e("TableLoader: missing " + path);
                    continue;
                }
                table.onParse(File.ReadAllBytes(path));
            }
        }
    }

    // Tab-separated text: a header line with the column names, then one row a line.
    public class DataStreamReader
    {
        private readonly string[] m_Header;
        private readonly List<string[]> m_Rows = new List<string[]>();
        private int m_Row;
        private int m_Col = -1;

        public DataStreamReader(byte[] data)
        {
            string text = new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
            string[] lines = text.Split('\n');
            m_Header = new string[0];
            bool headerRead = false;
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                if (!headerRead)
                {
                    for (int i = 0; i < cells.Length; i++)
                    {
                        cells[i] = cells[i].Trim();
                    }
                    m_Header = cells;
                    headerRead = true;
                }
                else
                {
                    m_Rows.Add(cells);
                }
            }
        }

        public int GetRowCount()
        {
            return m_Rows.Count;
        }

        // File column -> field index, -1 for a column the row class does not know.
        public int[] GetFieldIndex(Dictionary<string, int> fieldIndex)
        {
            int[] result = new int[m_Header.Length];
            for (int i = 0; i < m_Header.Length; i++)
            {
                int index;
                result[i] = fieldIndex.TryGetValue(m_Header[i], out index) ? index : -1;
            }
            return result;
        }

        // Next column index on the current row; -1 at the row's end, which moves to the next row.
        public int MoreFieldOnRow()
        {
            if (m_Row >= m_Rows.Count)
            {
                return -1;
            }
            m_Col++;
            if (m_Col < Math.Min(m_Header.Length, m_Rows[m_Row].Length))
            {
                return m_Col;
            }
            m_Row++;
            m_Col = -1;
            return -1;
        }

        public string ReadString()
        {
            if (m_Row >= m_Rows.Count || m_Col < 0 || m_Col >= m_Rows[m_Row].Length)
            {
                return string.Empty;
            }
            return m_Rows[m_Row][m_Col];
        }

        public int ReadInt()
        {
            int value;
            int.TryParse(ReadString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }
    }

    public struct EInt
    {
        private int m_Value;

        public EInt(int value)
        {
            m_Value = value;
        }

        public static implicit operator int(EInt e)
        {
            return e.m_Value;
        }

        public static implicit operator EInt(int value)
        {
            return new EInt(value);
        }
    }

    // The "const" table: columns Key and Value.
    public static class TDConstTable
    {
        private static readonly TDTableMetaData m_MetaData = new TDTableMetaData(Parse, "const");
        private static readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();

        public static TDTableMetaData metaData
        {
            get { return m_MetaData; }
        }

        public static void Parse(byte[] fileData)
        {
            m_Values.Clear();
            DataStreamReader dataR = new DataStreamReader(fileData);
            Dictionary<string, int> head = new Dictionary<string, int>();
            head.Add("Key", 0);
            head.Add("Value", 1);
            int[] fieldIndex = dataR.GetFieldIndex(head);
            int rowCount = dataR.GetRowCount();
            for (int i = 0; i < rowCount; i++)
            {
                string key = null;
                string value = string.Empty;
                int col;
                while ((col = dataR.MoreFieldOnRow()) != -1)
                {
                    if (fieldIndex[col] == 0)
                    {
                        key = dataR.ReadString().Trim();
                    }
                    else if (fieldIndex[col] == 1)
                    {
                        value = dataR.ReadString();
                    }
                }
                if (!string.IsNullOrEmpty(key))
                {
                    m_Values[key] = value;
                }
            }
        }

        public static string QueryString(string key, string defaultValue = "")
        {
            string value;
            return m_Values.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
