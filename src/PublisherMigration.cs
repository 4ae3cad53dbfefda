/*
 * Stores one identifier string in a single file under Unity's persistent data path, serialized
 * with BinaryFormatter inside a PlayerData wrapper. SaveId writes that file and LoadId reads it
 * back, so LoadId returns the saved value only after SaveId has run on the same device.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public static class PublisherMigration
{
  public static void SaveId(string id)
  {
    PlayerData data = new PlayerData();

    data.Id = id;

    BinaryFormatter formatter = new BinaryFormatter();

    FileStream stream = File.Open(Path.Combine(Application.persistentDataPath, "tx4PublisherMigrationId.dat"), FileMode.OpenOrCreate);
    formatter.Serialize(stream, data);
    stream.Close();
  }

  public static string LoadId()
  {
    Debug.Log("Migration:FileName:" + Path.Combine(Application.persistentDataPath, "tx4PublisherMigrationId.dat"));
    Debug.Log("Migration:FileExist:" + File.Exists(Path.Combine(Application.persistentDataPath, "tx4PublisherMigrationId.dat")));

    if (File.Exists(Path.Combine(Application.persistentDataPath, "tx4PublisherMigrationId.dat")))
    {
      BinaryFormatter formatter = new BinaryFormatter();
      FileStream stream = File.Open(Path.Combine(Application.persistentDataPath, "tx4PublisherMigrationId.dat"), FileMode.Open);
      PlayerData data = (PlayerData)formatter.Deserialize(stream);
      stream.Close();

      return data.Id;
    }

    // No file yet means nothing was saved, which callers see as an empty string rather than null.
    return string.Empty;
  }
}
