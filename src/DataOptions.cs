/*
 * Stores string key/value pairs in a text file made of "[key:value]" entries joined by commas.
 * Each keyed operation reloads the whole file into a dictionary, changes it in memory, and writes
 * the whole file back, so nothing is cached between calls and several instances can share one
 * path. The nested ReplaceOperations and CheckOperations hold the owning instance and forward to
 * its private methods. A file that does not exist reads as an empty store.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class DataOptions
{
    public ReplaceOperations replace { get; }
    public CheckOperations check { get; }

    public DataOptions()
    {
        replace = new ReplaceOperations(this);
        check = new CheckOperations(this);
    }

    /// <summary>
    /// Parses the file by splitting on "],[", which leaves a bracket only on the first and last
    /// pieces, and Trim removes it: "[a:1],[b:2]" becomes "a:1" and "b:2". Each piece splits at its
    /// first colon only, so a value may contain colons but a key cannot. Pieces with no colon are
    /// dropped, and a later duplicate key overwrites an earlier one.
    /// </summary>
    private Dictionary<string, string> loadData(string path)
    {
        var data = new Dictionary<string, string>();

        if (!File.Exists(path))
        {
            return data;
        }

        string fileText = File.ReadAllText(path);
        string[] entries = fileText.Split(new[] { "],[" }, System.StringSplitOptions.RemoveEmptyEntries);

        foreach (var entry in entries)
        {
            string[] parts = entry.Trim('[', ']').Split(new[] { ':' }, 2);
            if (parts.Length == 2)
            {
                string key = parts[0].Trim();
                string value = parts[1].Trim();
                data[key] = value;
            }
        }

        return data;
    }

    /// <summary>
    /// Writes the format loadData reads back, and creates the missing directory first so the first
    /// write under a fresh user profile succeeds.
    /// </summary>
    private void saveData(string path, Dictionary<string, string> data)
    {
        string directoryPath = Path.GetDirectoryName(path);

        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        var entries = data.Select(kvp => $"[{kvp.Key}:{kvp.Value}]");
        File.WriteAllText(path, string.Join(",", entries));
    }

    /// <summary>
    /// Creates or overwrites the entry and rewrites the whole file, even when only one new key is
    /// added.
    /// </summary>
    public void add(string path, string key, string value)
    {
        var data = loadData(path);

        if (data.ContainsKey(key))
        {
            data.Remove(key);
        }

        data[key] = value;
        saveData(path, data);
    }

    /// <summary>
    /// Throws KeyNotFoundException when the key is absent, including when the file does not exist,
    /// because loadData then returns an empty dictionary.
    /// </summary>
    public string load(string path, string key)
    {
        var data = loadData(path);

        if (data.ContainsKey(key))
        {
            return data[key];
        }
        else
        {
            throw new KeyNotFoundException($"키 '{key}'를 '{path}'이 경로에서 찾을 수 없음.");
        }
    }

    public void remove(string path, string key)
    {
        var data = loadData(path);

        // A missing key leaves the file untouched; nothing is written.
        if (data.ContainsKey(key))
        {
            data.Remove(key);
            saveData(path, data);
        }
    }

    // Replace methods

    private void replaceAll(string path, string oldKey, string newKey, string newValue)
    {
        var data = loadData(path);

        // Acts only when oldKey exists; newKey then receives newValue and overwrites any entry
        // already stored under newKey.
        if (data.ContainsKey(oldKey))
        {
            data.Remove(oldKey);
            data[newKey] = newValue;
            saveData(path, data);
        }
    }

    /// <summary>
    /// Moves the existing value to newKey; a missing oldKey writes nothing.
    /// </summary>
    private void replaceKey(string path, string oldKey, string newKey)
    {
        var data = loadData(path);

        if (data.ContainsKey(oldKey))
        {
            string value = data[oldKey];
            data.Remove(oldKey);
            data[newKey] = value;
            saveData(path, data);
        }
    }

    /// <summary>
    /// Only updates an existing key, so it cannot create a new entry.
    /// </summary>
    private void replaceValue(string path, string key, string newValue)
    {
        var data = loadData(path);

        if (data.ContainsKey(key))
        {
            data[key] = newValue;
            saveData(path, data);
        }
    }

    /// <summary>
    /// Prints the raw file text rather than parsed entries; unlike the other methods it catches any
    /// exception and reports it instead of throwing.
    /// </summary>
    public void view(string path)
    {
        try
        {
            if (!File.Exists(path))
            {
                System.Console.WriteLine("파일이 존재하지 않습니다: " + path);
                return;
            }

            string fileContent = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(fileContent))
            {
                System.Console.WriteLine("파일이 비어 있습니다.");
            }
            else
            {
                // Unity 환경에서 Debug.Log 사용
                UnityEngine.Debug.Log(fileContent);
                System.Console.WriteLine(fileContent);
            }
        }
        catch (System.Exception ex)
        {
            System.Console.WriteLine("view 메서드 실행 중 오류 발생: " + ex.Message);
        }
    }

    public void clear(string path)
    {
        // Leaves an empty file, which loadData reads as zero entries; unlike saveData it does not
        // create the directory.
        File.WriteAllText(path, string.Empty);
    }

    public int find(string path, string value)
    {
        // Counts exact value matches; a missing file gives 0.
        return loadData(path).Values.Count(v => v == value);
    }

    /// <summary>
    /// Groups the replace methods so callers write data.replace.value(...) and similar.
    /// </summary>
    public class ReplaceOperations
    {
        private readonly DataOptions _dataOptions;

        public ReplaceOperations(DataOptions dataOptions)
        {
            _dataOptions = dataOptions;
        }

        public void all(string path, string oldKey, string newKey, string newValue)
        {
            _dataOptions.replaceAll(path, oldKey, newKey, newValue);
        }

        public void key(string path, string oldKey, string newKey)
        {
            _dataOptions.replaceKey(path, oldKey, newKey);
        }

        public void value(string path, string key, string newValue)
        {
            _dataOptions.replaceValue(path, key, newValue);
        }
    }

    public class CheckOperations
    {
        private readonly DataOptions _dataOptions;

        public CheckOperations(DataOptions dataOptions)
        {
            _dataOptions = dataOptions;
        }

        /// <summary>
        /// Returns the strings "true"/"false" rather than a bool, so callers must compare against
        /// "true".
        /// </summary>
        public string all(string path)
        {
            return _dataOptions.loadData(path).Count > 0 ? "true" : "false";
        }

        public string key(string path, string key)
        {
            return _dataOptions.loadData(path).ContainsKey(key) ? "true" : "false";
        }
    }
}
