// Writes the game's data file (StreamingAssets/Data.cvx) from its readable source: one
// tab-separated file per table in StreamingAssets/DataSource, named after the table's row class
// (e.g. LanguageProto.tsv). Row 1 holds each column's client/server marker, row 2 the field
// names, row 3 the type names (string, int, long, float, double, bool), then one line per row.
// In a cell, \n, \t and \\ stand for a line break, a tab and a backslash; an empty number is 0.
// The bytes are written by ExcelReader's own Put* helpers, so the format is defined only there.
//
// Usage: dotnet run --project tools/DataWriter [sourceDir [outputFile]]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

static class Program
{
    static int Main(string[] args)
    {
        string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", ".."));
        string source = args.Length > 0 ? args[0] : Path.Combine(root, "ChartboostSDK", "StreamingAssets", "DataSource");
        string output = args.Length > 1 ? args[1] : Path.Combine(root, "ChartboostSDK", "StreamingAssets", "Data.cvx");

        var bytes = new List<byte>();
        var files = Directory.GetFiles(source, "*.tsv").OrderBy(f => f, StringComparer.Ordinal).ToArray();
        if (files.Length == 0)
        {
            Console.Error.WriteLine("no .tsv tables in " + source);
            return 1;
        }
        foreach (var file in files)
        {
            string error = WriteTable(file, bytes);
            if (error != null)
            {
                Console.Error.WriteLine(Path.GetFileName(file) + ": " + error);
                return 1;
            }
        }
        File.WriteAllBytes(output, bytes.ToArray());
        Console.WriteLine("wrote {0} tables, {1} bytes to {2}", files.Length, bytes.Count, output);
        return 0;
    }

    static string WriteTable(string file, List<byte> bytes)
    {
        string table = Path.GetFileNameWithoutExtension(file);
        // ExcelReader resolves the table name with Type.GetType from the game assembly.
        if (typeof(ExcelReader).Assembly.GetType(table) == null)
        {
            return "no type named " + table + " in the game assembly";
        }
        var rows = File.ReadAllLines(file, Encoding.UTF8)
            .Where(line => line.Trim().Length > 0)
            .Select(line => line.Split('\t').Select(Unescape).ToArray())
            .ToList();
        if (rows.Count < 3)
        {
            return "needs the three header rows";
        }
        int columns = rows[1].Length;
        for (int i = 0; i < rows.Count; i++)
        {
            if (rows[i].Length > columns)
            {
                return "line " + (i + 1) + " has more cells than field names";
            }
            if (rows[i].Length < columns)
            {
                rows[i] = rows[i].Concat(Enumerable.Repeat(string.Empty, columns - rows[i].Length)).ToArray();
            }
        }

        Put("PutString", bytes, table);
        Put("PutInt", bytes, rows.Count);
        Put("PutInt", bytes, columns);
        for (int i = 0; i < 3; i++)
        {
            foreach (var cell in rows[i])
            {
                Put("PutString", bytes, cell);
            }
        }
        for (int i = 3; i < rows.Count; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                // Like the reader: server columns and unknown type names take no bytes.
                if (rows[0][j] == "server")
                {
                    continue;
                }
                string cell = rows[i][j];
                string number = cell.Trim().Length == 0 ? "0" : cell.Trim();
                try
                {
                    switch (rows[2][j])
                    {
                        case "string": Put("PutString", bytes, cell); break;
                        case "int": Put("PutInt", bytes, int.Parse(number, CultureInfo.InvariantCulture)); break;
                        case "long": Put("PutLong", bytes, long.Parse(number, CultureInfo.InvariantCulture)); break;
                        case "float": Put("PutFloat", bytes, float.Parse(number, CultureInfo.InvariantCulture)); break;
                        case "double": Put("PutDouble", bytes, double.Parse(number, CultureInfo.InvariantCulture)); break;
                        case "bool":
                        case "boolean": Put("PutBool", bytes, number == "1" || number.Equals("true", StringComparison.OrdinalIgnoreCase)); break;
                    }
                }
                catch (FormatException)
                {
                    return "line " + (i + 1) + ", " + rows[1][j] + ": \"" + cell + "\" is not a " + rows[2][j];
                }
            }
        }
        return null;
    }

    static void Put(string helper, List<byte> bytes, object value)
    {
        var method = typeof(ExcelReader).GetMethod(helper, BindingFlags.NonPublic | BindingFlags.Static);
        method.Invoke(null, new object[] { bytes, value });
    }

    static string Unescape(string cell)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < cell.Length; i++)
        {
            char c = cell[i];
            if (c == '\\' && i + 1 < cell.Length)
            {
                char n = cell[++i];
                sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    static string SourceFile([CallerFilePath] string path = "")
    {
        return path;
    }
}
