// Stand-in for the platform's cloud save (saved games kept on the player's account): the "cloud" is a
// local folder, "cloud" under Application.persistentDataPath, that holds one text file per saved game.
using System.IO;
using UnityEngine;

public class CloudSaveService
{
    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "cloud"); }
    }

    public bool IsCloudSaveSupported()
    {
        return true;
    }

    /// <summary>Stores the text as the named saved game; false when it could not be written.</summary>
    public bool Upload(string name, string data)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, name), data);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    /// <summary>The named saved game's text, or null when there is none.</summary>
    public string Download(string name)
    {
        string path = Path.Combine(Folder, name);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }
}
