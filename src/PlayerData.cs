using System;

/// <summary>
/// The record PublisherMigration keeps in its file.
/// </summary>
[Serializable]
public class PlayerData
{
  public string Id;
}
