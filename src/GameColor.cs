/*
 * Serializable pairing of a name with an array of colour shades.
 */
using UnityEngine;

[System.Serializable]
public class GameColor
{
    public string name;
    public Color[] shades;
}
