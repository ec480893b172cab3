// Stand-in for the XML save plug-in (XMLEncrypto): plain XML files under persistentDataPath, no encryption.
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace XMLEncrypto
{
    [Serializable]
    public class FileProperties
    {
        public string ID;
        public string XMLProperties;
    }

    // A scene component listing the save files.
    public class XMLFileProperties : MonoBehaviour
    {
        public FileProperties[] properties;

        public static FileProperties FindPropertyWithID(string id)
        {
            XMLFileProperties files = FindObjectOfType<XMLFileProperties>();
            return files == null ? null : Array.Find(files.properties, p => p.ID == id);
        }
    }

    public static class XMLLoader
    {
        static string PathOf(string file) => Path.Combine(Application.persistentDataPath, file);

        // The default data when there is no file yet.
        public static object LoadData(string file, object defaultData, bool encrypted)
        {
            if (!File.Exists(PathOf(file))) return defaultData;
            using FileStream stream = File.OpenRead(PathOf(file));
            return new XmlSerializer(defaultData.GetType()).Deserialize(stream);
        }

        public static bool SaveData(string file, object data, bool encrypted)
        {
            using FileStream stream = File.Create(PathOf(file));
            new XmlSerializer(data.GetType()).Serialize(stream, data);
            return true;
        }
    }
}
