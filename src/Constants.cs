/*
 * Shared settings and tag names: a debug flag, the Unity tag strings used to identify scene
 * objects, and the subset of those tags kept in pointRelevantTags.
 */
using System.Collections.Generic;

public static class Constants
{

    public static bool debugMode = false;
    
    public static class Tags
    {
        public const string border = "TrackBorder";
        public const string aiCar = "AiCar";
        public const string playerCar = "PlayerCar";
        public const string pickup = "Pickup";
        public const string track = "Track";
        public const string carPointCanvas = "CarPointCanvas";
        public const string oil = "Oil";
        public const string obstacle = "Obstacle";
    }
    
    /// <summary>
    /// Detector builds its per-tag flags and callback slots from this list.
    /// </summary>
    public static readonly List<string> pointRelevantTags = new List<string>
    {
        Tags.aiCar, Tags.border, Tags.playerCar
    };
}
