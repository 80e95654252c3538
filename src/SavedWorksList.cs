using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using Serialization;

/// <summary>
/// The player's saved works under AppPathsConfig.SavesPath: one file a picture, named by its id,
/// and the list of their SavedWorkInfo.
/// </summary>
public class SavedWorksList
{
    private const string SAVES_FILE = "saves.bin";

    public Dictionary<string, SavedWorkInfo> Saves { get; private set; } = new Dictionary<string, SavedWorkInfo>();

    public async Task Init()
    {
        var path = AppPathsConfig.SavesPath + SAVES_FILE;
        if (File.Exists(path))
        {
            using (var stream = File.OpenRead(path))
            {
                Saves = await Serializer.LoadFromStreamAsync<Dictionary<string, SavedWorkInfo>>(stream);
            }
        }
    }

    public SavedWorkInfo SaveOfImageId(string id)
    {
        return Saves.TryGetValue(id, out var info) ? info : null;
    }

    /// <summary>
    /// Reads the saved work anew on each call.
    /// </summary>
    public WorkData WorkOfImageId(string id)
    {
        var path = AppPathsConfig.SavesPath + id;
        if (!File.Exists(path))
        {
            return null;
        }

        using (var stream = File.OpenRead(path))
        {
            return (WorkData)new BinaryFormatter().Deserialize(stream);
        }
    }

    public async Task Save(WorkData work)
    {
        Saves[work.ImageID] = new SavedWorkInfo(work.ImageID, DateTime.Now, work.Completed);
        await Serializer.SaveToFileAsync(AppPathsConfig.SavesPath + work.ImageID, work);
        await Serializer.SaveToFileAsync(AppPathsConfig.SavesPath + SAVES_FILE, Saves);
    }

    public void DeleteAll()
    {
        foreach (var path in Directory.GetFiles(AppPathsConfig.SavesPath))
        {
            File.Delete(path);
        }
        Saves.Clear();
    }

    /// <summary>
    /// Started works, those with history, keep their picture open.
    /// </summary>
    public async Task CheckAccesses()
    {
        DataManager.Instance.SetAccessFree(Saves.Keys.Where(id => WorkOfImageId(id)?.History.Count > 0).ToList());
    }
}
