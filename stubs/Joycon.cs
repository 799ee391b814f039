// Stand-in for the Joy-Con library's Joycon and JoyconManager (not the library, and no device is read):
// the example connects the Joy-Cons and sets each one's buttons, stick and gyro for every frame.
using System.Collections.Generic;
using UnityEngine;

public class Joycon
{
    public enum Button { DPAD_DOWN, DPAD_RIGHT, DPAD_LEFT, DPAD_UP, STICK, SHOULDER_1, SHOULDER_2 }

    public bool isLeft;
    /// <summary>The last SetRumble's low frequency, high frequency and amplitude: there is no motor.</summary>
    public float[] rumble = { 0f, 0f, 0f };
    HashSet<Button> held = new HashSet<Button>(), before = new HashSet<Button>();
    float[] stick = { 0f, 0f };
    Vector3 gyro;

    public Joycon(bool isLeft) { this.isLeft = isLeft; }

    public float[] GetStick() => stick;
    public Vector3 GetGyro() => gyro;
    public bool GetButton(Button b) => held.Contains(b);
    /// <summary>True only on the frame the button goes down.</summary>
    public bool GetButtonDown(Button b) => held.Contains(b) && !before.Contains(b);
    public void SetRumble(float low_freq, float high_freq, float amp, int time = 0) => rumble = new[] { low_freq, high_freq, amp };

    /// <summary>The stand-in's own: what is held for the coming frame; all else is released.</summary>
    public void SetFrame(IEnumerable<Button> buttons, float[] stickValues, Vector3 gyroValues)
    {
        before = held;
        held = new HashSet<Button>(buttons);
        stick = stickValues;
        gyro = gyroValues;
    }
}

public class JoyconManager
{
    public static JoyconManager Instance = new JoyconManager();
    /// <summary>The connected Joy-Cons, in joystick order.</summary>
    public List<Joycon> j = new List<Joycon>();
}
