/*
 * Shared static values and enums; TypeLangue is read from LDtk level data by EnemyLangue, and each
 * value selects a player movement call in AttachToPlayer.
 */
using UnityEngine;

public static class GlobalParameters
{
    public static int TileSize = 32;

    public static float LevelMinWidth = 32f;
    public static float LevelMinHeight = 18f;

    // choses propres aux débris
    public static int NbrDebrisDefaut = 2;

    public enum TypeLangue
    {
        Nothing,
        PreventRight,
        PreventLeft,
        ForceRight,
        ForceLeft
    }

    public enum TypeThings
    {
        None,
        Wood,
        Steel,
        Glass,

        Something1,
        Something2,
        Something3,
        Something4,
        Something5,
        Something6,
    }
}
