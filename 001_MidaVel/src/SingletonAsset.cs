/*
 * Base of a ScriptableObject the game ships one asset of, in Resources. Instance loads it on first
 * use: the asset is named by the type's CreateAssetMenu file name, else by the type's name.
 */
using System;
using UnityEngine;

public class SingletonAsset<T> : ScriptableObject where T : ScriptableObject
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                CreateAssetMenuAttribute menu = (CreateAssetMenuAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(CreateAssetMenuAttribute));
                instance = Resources.Load<T>(menu != null && !string.IsNullOrEmpty(menu.fileName) ? menu.fileName : typeof(T).Name);
            }
            return instance;
        }
    }
}
