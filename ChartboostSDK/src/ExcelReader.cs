/*
 * Loads binary table files from StreamingAssets into a static cache and serves typed rows from it.
 * Load reads the whole file into a byte list, and LoadFromList consumes that list from the front,
 * one table at a time, until it is empty. Each table names a row class, which is created by
 * reflection and filled through the fields that GetField resolves. Numbers are read with their
 * bytes reversed, and the Put helpers write the same layout. Callers must run Load before GetTable
 * or Get, because both only look in the cache.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

public class ExcelReader
{
    public ExcelReader() { }

    /// <summary>
    /// Cache shared by every load: table name maps to the rows keyed by ProtoFace.key. Entries are
    /// only ever added, so loading a file whose table name is already cached makes Dictionary.Add
    /// throw.
    /// </summary>
    static Dictionary<string, Dictionary<int, ProtoFace>> mDic = new Dictionary<string, Dictionary<int, ProtoFace>>();

    /// <summary>
    /// Returns the cached row dictionary itself, not a copy, or null when the table was never
    /// loaded.
    /// </summary>
    public static Dictionary<int, ProtoFace> GetTable(string table) {
        if (mDic.ContainsKey(table)) {
            return mDic[table];
        }

        return null;
    }

    /// <summary>
    /// The row's runtime type must equal T exactly; a row of a subclass of T is rejected. A missing
    /// table, a missing key and a type mismatch each log a message and return null.
    /// </summary>
    public static T Get<T>(string table, int key) where T : ProtoFace {
        if (mDic.ContainsKey(table)) {
            var rows = mDic[table];
            if (rows.ContainsKey(key)) {
                var row = rows[key];
                if (row.GetType() == typeof(T)) {
                    return (T)row;
                }
                else {
                    Debug.LogWarningFormat("Table {0}， Key {1} 的数据不是{2}类型", table, key, typeof(T));
                }
            }
            else {
                Debug.LogFormat("Table:{0}中找不到Key {1}", table, key);
            }
        }
        else {
            Debug.LogErrorFormat("找不到Table:{0}", table);
        }

        return default(T);
    }

    /// <summary>
    /// Reads StreamingAssets/&lt;filename&gt;.cvx. The WebGL and Android branch busy-waits on WWW
    /// because the file is not on a plain file path there (on Android it lies inside the package).
    /// The frame blocks until the download finishes, which WebGL's single thread cannot do meanwhile.
    /// </summary>
    public static void Load(string filename) {
        string path = Application.streamingAssetsPath + "/" + filename + ".cvx";

        if (Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.Android) {
            var www = new WWW(path);
            while (!www.isDone) { }
            var buffer = www.bytes;
            var list = new List<byte>(buffer);
            LoadFromList(list);

        } else {
            // File.Open throws rather than returning null when the file is missing.
            var file = File.Open(path,FileMode.Open,FileAccess.Read);
            if (file!=null) {
                var buffer = new byte[file.Length];
                var readCount = file.Read(buffer, 0, buffer.Length);
                file.Close();
                Debug.LogFormat("{0} has read in {1}.", readCount, path);
                var list = new List<byte>(buffer);
                LoadFromList(list);
            }
        }
    }

    /// <summary>
    /// Table layout: a name string, then x (row count, counting three header rows) and y (column
    /// count), then x rows of y cells. The table name is also passed to Type.GetType, so it must
    /// resolve to the row class. Header row 0 holds one tag per column; row 1 holds field names;
    /// row 2 holds type names. Each data row is an instance of the row class.
    /// </summary>
    static void LoadFromList(List<byte> list) {
        do {
            var table = GetString(list);
            var type = Type.GetType(table);
            var i = 0;
            var x = GetInt(list);
            var y = GetInt(list);
            var tableData = new Dictionary<int, ProtoFace>();
            mDic.Add(table, tableData);

            var filedNames = new string[3][];
            var 是否读取 = new bool[y];
            FieldInfo[] fields = null;

            for (; i < x; i++) {
                if (i < 3) {
                    filedNames[i] = new string[y];
                    for (var j = 0; j < y; j++) {
                        filedNames[i][j] = GetString(list);
                        if (i == 0) {
                            // A column tagged "server" is skipped in every data row, and data rows
                            // hold no bytes for it.
                            是否读取[j] = "server".Equals(filedNames[i][j]) ? false : true;
                        }
                    }

                    if (i == 1) {
                        // Runs once row 1 is read, so the fields are resolved before the type row
                        // and every data row are reached.
                        fields = GetField(filedNames[i], type, 是否读取);
                    }

                    continue;
                }

                var v = (ProtoFace)Activator.CreateInstance(type);
                for (var j = 0; j < y; j++) {
                    if (是否读取[j]) {
                        // Column types are matched by their exact names. A type name outside this
                        // set reads no bytes, so that column takes no space in the stream.
                        if ("string".Equals(filedNames[2][j])) {
                            fields[j].SetValue(v, GetString(list));
                        } else if ("int".Equals(filedNames[2][j])) {
                            fields[j].SetValue(v, GetInt(list));
                        } else if ("long".Equals(filedNames[2][j])) {
                            fields[j].SetValue(v, GetLong(list));
                        } else if ("float".Equals(filedNames[2][j])) {
                            fields[j].SetValue(v, GetFloat(list));
                        } else if ("double".Equals(filedNames[2][j])) {
                            fields[j].SetValue(v, GetDouble(list));
                        } else if ("bool".Equals(filedNames[2][j]) || "boolean".Equals(filedNames[2][j])) {
                            fields[j].SetValue(v, GetBool(list));
                        }
                    }
                }
                // Rows with a repeated key are logged, and the first row read with that key is
                // kept.
                if (tableData.ContainsKey(v.key)) {
                    Debug.LogErrorFormat("{0}含有相同的Key:{1}", table, v.key);
                } else {
                    tableData.Add(v.key, v);
                }
            }
        } while (list.Count > 0);
    }

    /// <summary>
    /// Entries for skipped columns stay null and are never set by LoadFromList.
    /// </summary>
    static FieldInfo[] GetField(string[] fieldNames, Type type, bool[] requirement) {
        var fields = new FieldInfo[fieldNames.Length];

        for (var i = 0; i < fieldNames.Length; i++) {
            if (!requirement[i]) {
                fields[i] = null;
                continue;
            }
            var t = type;
            // Walks up the base types, because a private field declared in a base class is not
            // returned by GetField on the derived type, even with NonPublic.
            while (fields[i] == null) {
                fields[i] = t.GetField(fieldNames[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (t.BaseType != null) {
                    t = t.BaseType; 
                } else {
                    break;
                }
            }

            if (fields[i] == null) {
                Debug.LogError(" Not found the field named \"" + fieldNames[i] + "\" in the Class " + type.Name);
            }
        }

        return fields;
    }

    static void PutString(List<byte> list, string str) {
        var buffer = System.Text.Encoding.UTF8.GetBytes(str);
        PutInt(list, buffer.Length);
        list.AddRange(buffer);
    }

    /// <summary>
    /// Each number is appended in the machine's byte order, and then its own bytes are reversed in
    /// place. The Get helpers undo this reversal.
    /// </summary>
    static void PutInt(List<byte> list, int n) {
        var buffer = BitConverter.GetBytes(n);
        list.AddRange(buffer);
        var count = sizeof(int);
        list.Reverse(list.Count - count, count);
    }

    static void PutLong(List<byte> list, long l) {
        var buffer = BitConverter.GetBytes(l);
        list.AddRange(buffer);
        var count = sizeof(long);
        list.Reverse(list.Count - count, count);
    }

    static void PutFloat(List<byte> list, float f) {
        var buffer = BitConverter.GetBytes(f);
        list.AddRange(buffer);
        var count = sizeof(float);
        list.Reverse(list.Count - count, count);
    }

    static void PutDouble(List<byte> list, double d) {
        var buffer = BitConverter.GetBytes(d);
        list.AddRange(buffer);
        var count = sizeof(double);
        list.Reverse(list.Count - count, count);
    }

    static void PutBool(List<byte> list, bool b) {
        var buffer = BitConverter.GetBytes(b);
        list.AddRange(buffer);
        var count = sizeof(bool);
        list.Reverse(list.Count - count, count);
    }

    /// <summary>
    /// Reads a 4-byte length and then that many UTF-8 bytes. A length of 0 gives an empty string
    /// and consumes only the prefix.
    /// </summary>
    static string GetString(List<byte> list) {
        var count = GetInt(list);
        var buffer = list.GetRange(0, count).ToArray();
        list.RemoveRange(0, count);

        return System.Text.Encoding.UTF8.GetString(buffer);
    }

    /// <summary>
    /// Reverses the four leading bytes before conversion. On a little-endian machine, the bytes 00
    /// 00 00 05 become 05 00 00 00 and read as 5, so the stream is big-endian there.
    /// </summary>
    static int GetInt(List<byte> list) {
        var count = sizeof(int);
        var buffer = list.GetRange(0, count);
        buffer.Reverse();
        list.RemoveRange(0, count);

        return BitConverter.ToInt32(buffer.ToArray(), 0);
    }

    static long GetLong(List<byte> list) {
        var count = sizeof(long);
        var buffer = list.GetRange(0, count);
        buffer.Reverse();
        list.RemoveRange(0, count);

        return BitConverter.ToInt64(buffer.ToArray(), 0);
    }

    static float GetFloat(List<byte> list) {
        var count = sizeof(float);
        var buffer = list.GetRange(0, count);
        buffer.Reverse();
        list.RemoveRange(0, count);

        return BitConverter.ToSingle(buffer.ToArray(), 0);
    }

    static double GetDouble(List<byte> list) {
        var count = sizeof(double);
        var buffer = list.GetRange(0, count);
        buffer.Reverse();
        list.RemoveRange(0, count);

        return BitConverter.ToDouble(buffer.ToArray(), 0);
    }

    static bool GetBool(List<byte> list) {
        var count = sizeof(bool);
        var buffer = list.GetRange(0, count);
        buffer.Reverse();
        list.RemoveRange(0, count);

        return BitConverter.ToBoolean(buffer.ToArray(), 0);
    }
}
