/*
 * Finds a character's sprite by scanning letters for an entry equal to its uppercase form, so
 * entries stored in lowercase never match; with no match it logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "Alphabet")]
public class Alphabet : ScriptableObject
{
    public List<Letter> letters = new List<Letter>();
    public List<Sprite> empties = new List<Sprite>();

    public Sprite GetLetterImage(string letter)
    {
        // Only the first character is used, so the string must not be empty.
        return GetLetterImage(letter.ToCharArray()[0]);
    }

    public Sprite GetLetterImage(char letter)
    {
        foreach( Letter entry in letters)
        {
            if( entry.letter == char.ToUpper( letter ))
            {
                return entry.sprite;
            }
        }
        Debug.LogError("Sprite not found for " + letter + ". Did you misspell?");
        return null;
    }
}

[System.Serializable]
public class Letter
{
    public char letter;
    public Sprite sprite;
}
