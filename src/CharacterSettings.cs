/*
 * Holds one player's chosen colour, bear, joystick, and whether it's set.
 */
using UnityEngine;
using UnityEngine.UI;

public struct CharacterSettings
{
    public bool set;
    public int color;
    public int bearType;
    public int joystickType;
    public int joystickNumber;
}
