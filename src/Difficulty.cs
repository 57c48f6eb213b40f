/*
 * Holds one shared table of per-level tuning values and returns the value for the current level.
 * The private constructor fills and validates the table when the static instance is created, and a
 * list whose length is not maxDifficulty makes that creation throw. changeDifficulty and
 * SetDifficulty keep the level within 0..maxDifficulty-1, and getModifier reads whatever level is
 * current at call time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Difficulty
{
    /// <summary>
    /// Each value is a List&lt;float&gt; or List&lt;int&gt; with one entry per level; dynamic lets
    /// getModifier return either element type.
    /// </summary>
    private Dictionary<DifProperty, dynamic> map;

    // usage Difficulty.Instance.getModifier(DifProperty.PACKAGE_THROW_ANGLE)

    private const int maxDifficulty = 5;
    private int curDifficulty;

    private static readonly Difficulty elem = new Difficulty();

    public void changeDifficulty(int amount = 1)
    {
        this.curDifficulty += amount;
        // Clamping keeps the index valid for getModifier: at level 4, changeDifficulty(1) gives 5,
        // clamped back to 4.
        curDifficulty = Mathf.Clamp(curDifficulty, 0, maxDifficulty-1);
    }

    public void SetDifficulty(int amount)
    {
        this.curDifficulty = amount;
        curDifficulty = Mathf.Clamp(curDifficulty, 0, maxDifficulty - 1);
    }

    // private Constructor
    private Difficulty()
    {
        this.map = new Dictionary<DifProperty, dynamic>
        {
            {DifProperty.PLAYER_HEALTH_FACTOR , new List<float> { 1, 1.1f , 1.2f , 1.3f , 1.5f } },
            {DifProperty.PLAYER_DAMMAGE_FACTOR , new List<float> {1, 1.1f , 1.2f , 1.3f , 1.5f } },
            {DifProperty.TURRET_DAMMAGE_FACTOR , new List<int> { 1, 2, 2, 3, 4 } },
            {DifProperty.PACKAGE_MAX_AMOUNT , new List<float> {  12, 16, 20, 24, 28 } },
            {DifProperty.CAR_MAX_AMOUNT , new List<int> {  100, 80, 60, 40, 20 } },
            {DifProperty.ENV_STRENGTH_MULTIPLIER , new List<float> { 0, 0.4f, 0.6f, 0.8f, 1f } },
            {DifProperty.PACKAGE_THROW_ANGLE , new List<int> {  5, 4, 3, 2, 1 } },
            {DifProperty.PACKAGE_THROW_STRENGTH , new List<float> { 0, 0.4f, 0.6f, 0.8f, 1f } },
            {DifProperty.ENEMY_TOUGHNESS , new List<float> { 1, 1.1f, 1.2f, 1.3f, 1.5f } },
            {DifProperty.MAX_AI_CARS_PER_LINE , new List<int> { 1, 2, 2, 3, 3 } },
            {DifProperty.MAX_AMBULANCE_COUNT , new List<int> { 1, 1, 2, 2, 3 } },
        };

        this.validate();
    }

    // Properties
    public static Difficulty Instance { get { return Difficulty.elem; } }

    public int CurDifficulty { get { return this.curDifficulty; } }
    public int MaxDifficulty { get { return Difficulty.maxDifficulty; } }

    public dynamic getModifier(DifProperty prop)
    {
        // Indexes the property's list by level, e.g. PACKAGE_THROW_ANGLE at level 2 returns the
        // int 3; an unmapped property throws KeyNotFoundException.
        return this.map[prop][this.curDifficulty];
    }

    private void validate()
    {
        if (!map.All(pair => pair.Value.Count == maxDifficulty))
        {
            Debug.LogError("not all Enums have exact 5 Difficulty values associated");
            throw new ArgumentException("not all Enums have exact 5 Difficulty values associated");
        }

        if(!(map.Count == Enum.GetValues(typeof(DifProperty)).Length))
        {
            Debug.LogWarning("not all Enums used");
            return;
        }
    }
}
