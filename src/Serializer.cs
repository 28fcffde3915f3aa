/*
 * Reads and writes one object per file with BinaryFormatter. Load returns null when the file is
 * missing, when deserialisation throws (the message is logged) or when the stored object is not a
 * T. Save lets its exceptions reach the caller.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class Serializer
{

    public static T Load<T>(string filename) where T : class
    {
        if (File.Exists(filename))
        {
            try
            {
                using (Stream fileStream = File.OpenRead(filename))
                {
                    var binaryFormatter = new BinaryFormatter();
                    return binaryFormatter.Deserialize(fileStream) as T;
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        return null;
    }

    public static void Save<T>(string filename, T data) where T : class
    {
        using (Stream fileStream = File.OpenWrite(filename))
        {
            var binaryFormat = new BinaryFormatter();
            binaryFormat.Serialize(fileStream, data);
        }
    }
}
