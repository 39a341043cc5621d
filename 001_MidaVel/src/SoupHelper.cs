/*
 * A singleton asset that maps each Soups enum value to a sprite through an inspector-filled list.
 * GetSoupImage returns the sprite of the first matching entry, or logs an error and returns null
 * when there is no match.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Soups")]
public class SoupHelper : SingletonAsset<SoupHelper> {
    public List<Soup> soups;

    public enum Soups {
        Ærtesuppe,
        Brocollisuppe,
        Champignonsuppe,
        Græskarsuppe,
        Kartoffelsuppe,
        Minestrone,
        Ramen,
        Rødbedesuppe,
        Tomatsuppe,
        Tom_Yum_Goong,
    }

    public Sprite GetSoupImage(Soups soupname) {
        foreach (var soup in soups) {
            if(soup.name == soupname) {
                return soup.sprite;
            }
        }
        Debug.LogError("Sprite not found for " + soupname + ".");
        return null;
    }
}

[System.Serializable]
public class Soup {
    public SoupHelper.Soups name;
    public Sprite sprite;
}
