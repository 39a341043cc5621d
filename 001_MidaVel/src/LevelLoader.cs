/*
 * Parses every JSON text asset under Resources "levels/" into a LevelContainer. It keeps only
 * containers whose file name appears in the current player's owned level packs. A container is
 * marked as default when its file name contains "default", ignoring case.
 */
using UnityEngine;
using System.Collections.Generic;
using MidaVel.Plugin;
using System.Linq;
using UnityEngine.Networking;
using MidaVel.WordGame.Gamelogic;
using LitJson;

public class LevelLoader
{
    public const string PATH = "levels/";
    public const string STANDARD_BATCH_NAME = "Default";

    public LevelLoader() { }

    public List<LevelContainer> LoadLevelsFromPath() {
        var lcs = new List<LevelContainer>();
        var files = Resources.LoadAll<TextAsset>(PATH);
        foreach (var file in files) {
            var container = JsonMapper.ToObject<LevelContainer>(file.text);

            if (container != null) {
                // Ownership is an exact, case-sensitive match between the file name and an entry
                // in levelPacksOwned.
                var owned = BackendAdapter.Instance.GetPlayer().levelPacksOwned.Any(lp => lp == file.name);
                if (!owned) continue;

                container.isDefault = file.name.ToLowerInvariant().Contains(STANDARD_BATCH_NAME.ToLowerInvariant());
                container.name = file.name;

                lcs.Add(container);
            }
        }

        return lcs;
    }
}
