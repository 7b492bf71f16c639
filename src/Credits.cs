/*
 * Holds the fixed credits text appended to the game-over message.
 */
using UnityEngine;

public static class Credits
{
    public static string credits = "Design & Code: Jordan Vale\nCard Artwork: Robin Marsh\nSounds: soundpack.example\n\nVisit studio.example";
}
