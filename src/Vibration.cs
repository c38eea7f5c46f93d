using UnityEngine;

/// <summary>
/// Haptic feedback for landings, wall contact and cleared rows; callers check Globals.Vibration first.
/// </summary>
public static class Vibration
{
    /// <summary>
    /// Handheld.Vibrate has a fixed length, so the requested milliseconds only tell the strength
    /// the caller meant.
    /// </summary>
    public static void Vibrate(long milliseconds)
    {
        Handheld.Vibrate();
    }
}
