/*
 * Stores random levels as a file with one JsonUtility record per line. Save writes the file into
 * the project's Resources folder. Load reads it back as a TextAsset and returns an empty list when
 * the resource is absent.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RandomLevelsData {
    private const string dataName = "RandomLevels";
    private const string dataExtension = ".json";
    public static void Save (List<RandomLevel> levels) {

        // This relative path resolves against the process working directory.
        var path = $"Assets/Resources/{dataName}{dataExtension}";
        using (StreamWriter writer = File.CreateText (path)) {
            levels.ForEach (level => {
                writer.WriteLine (JsonUtility.ToJson (level));
            });
        }
    }

    public static List<RandomLevel> Load () {
        var loadedFile = Resources.Load<TextAsset> (dataName);
        if (null == loadedFile) {
            return new List<RandomLevel> ();
        }
        using (MemoryStream stream = new MemoryStream (loadedFile.bytes))
        using (StreamReader reader = new StreamReader (stream)) {

            var data = new List<RandomLevel> ();
            // Reads until ReadLine returns null at the end of the stream, one level per line.
            while (reader.ReadLine () is string line) {
                data.Add (JsonUtility.FromJson<RandomLevel> (line));
            }
            return data;
        }
    }
}
