/*
 * Places AI cars along the generated track hull and gives each one its own looping route.
 * GenerateSpawnPointsForAi is lazy: cars are instantiated only as the caller enumerates it, line
 * by line. It skips the longest line and any line not longer than minLength. Each car's prefab
 * index comes from a draw whose chance of forcing the ambulance rises until a difficulty cap is
 * reached, and that chance carries over between calls. Each route starts at the car's own line, is
 * shifted toward or away from the world origin on alternating lines, and is then merged and
 * smoothed to remove crowded waypoints and hairpin corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrackGenerator;
using UnityEngine;
using TrackGenerator.HullGenerator;
using HullGenerator = TrackGenerator.HullGenerator;

public class AiSpawnHelper
{
    private float minLength;
    private List<AICarBehavior> aiCarPrefabs;
    private RandomTrackGenerator trackGen;

    private readonly float ambulanceSpanChance;

    /// <summary>
    /// Index in aiCarPrefabs treated as the ambulance; once the cap is reached the reroll loop
    /// needs at least one other index to land on.
    /// </summary>
    private const int AMBULANCE_POSITION = 1;
    /// <summary>
    /// Serves as a distance threshold in MergePoints and OffsetPointsToHalfedAngle, and also as an
    /// angle in degrees in the latter.
    /// </summary>
    private const float MIN_DISTANCE = 20;
    private float curAmbulanceSpanwChance;
    private int spawnedAmbulanceCount;

    public AiSpawnHelper(float minLength, List<AICarBehavior> aiCarPrefabs, RandomTrackGenerator trackGen)
    {
        this.minLength = minLength;
        this.aiCarPrefabs = aiCarPrefabs;
        this.trackGen = trackGen;

        // With four prefabs the base chance is 0.25, and the running chance climbs to 0.5, 0.75
        // and 1.0 over three non-ambulance spawns, then resets to 0.25 when an ambulance spawns.
        this.ambulanceSpanChance = 1f / aiCarPrefabs.Count;
        this.curAmbulanceSpanwChance = ambulanceSpanChance;

    }

    private bool SpawnAmbulance(float chance)
    {
        var rand = UnityEngine.Random.value;
        return rand < chance;
    }

    private bool CanSpawnAiCars(Line current, Line longest)
    {
        return current.GetLength() > minLength && current != longest;
    }

    public IEnumerable<AICarBehavior> GenerateSpawnPointsForAi(List<HullGenerator.Line> lines, HullGenerator.Line longest)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            var orientation = lines[i].getOrientation() * Mathf.Rad2Deg;
            // Read per line, so each eligible line may place up to this many cars, or fewer when
            // spawn points land too close together.
            int maxAiCarPerLine = Difficulty.Instance.getModifier(DifProperty.MAX_AI_CARS_PER_LINE);
            var currentLine = lines[i];

            if (CanSpawnAiCars(currentLine, longest))
            {
                var pointsToSpawnOn = DoActualGenerateTheSpawnPointsPerLineForAi(lines[i], maxAiCarPerLine);

                foreach (var pos in pointsToSpawnOn)
                {
                    int aiIndexToSpawn = GenerateObjectIdToSpawn();
                    // Placed 0.5 above the line point and turned to the line's orientation,
                    // converted from radians to degrees.
                    AICarBehavior aiInstance = GameObject.Instantiate(aiCarPrefabs[aiIndexToSpawn], pos.AsVec3().AddToYValue(0.5f), Quaternion.Euler(0, orientation, 0));


                    yield return GetAiCar(aiInstance, i);

                }
            }

        }

        AICarBehavior GetAiCar(AICarBehavior aiCar, int i)
        {
            aiCar.GetComponent<CrashBehaviour>()?.Init();
            aiCar.GetComponent<DropObstacleBehavior>()?.Init();

            var aiPath = GenerateAiPath(lines[i], lines);
            // Even line indices pull the route toward the world origin and odd ones push it
            // outward, each by a third of the track width, so neighbouring cars follow different
            // lines.
            var newAiPath = RandomizePath(aiPath, i % 2 == 0, trackGen.GetTrackWidth() / 3);
            var newAiPath2 = SanatizePath(newAiPath);
            aiCar.GetComponent<AICarBehavior>().SetAIPath(newAiPath2);

            return aiCar;
        }
    }

    private int GenerateObjectIdToSpawn()
    {
        // The int Range excludes its upper bound, so Count lets every prefab be picked.
        int aiIndexToSpawn = UnityEngine.Random.Range(0, aiCarPrefabs.Count);
        // At the cap the ambulance index is rerolled away; below it, either a direct roll of that
        // index or the accumulated-chance roll yields an ambulance.
        bool reachedAmbMax = spawnedAmbulanceCount >= Difficulty.Instance.getModifier(DifProperty.MAX_AMBULANCE_COUNT);

        if (reachedAmbMax)
        {
            while (aiIndexToSpawn == AMBULANCE_POSITION)
            {
                aiIndexToSpawn = UnityEngine.Random.Range(0, aiCarPrefabs.Count);
            }
        }

        if (!reachedAmbMax)
        {
            if (aiIndexToSpawn == AMBULANCE_POSITION || SpawnAmbulance(curAmbulanceSpanwChance))
            {
                curAmbulanceSpanwChance = ambulanceSpanChance;
                spawnedAmbulanceCount++;
                aiIndexToSpawn = AMBULANCE_POSITION;
            }
            else
            {
                curAmbulanceSpanwChance += ambulanceSpanChance;
            }
        }

        return aiIndexToSpawn;
    }

    private IEnumerable<Vector2> DoActualGenerateTheSpawnPointsPerLineForAi(HullGenerator.Line l, int count)
    {
        Vector2 normalVec = l.GetNormal();
        Vector2 dir = l.GetDir();
        float length = l.GetLength();

        // Each car sits at the centre of its slice of the line: length 100 with count 4 gives step
        // 25 and positions 12.5, 37.5, 62.5 and 87.5 from the first node, then a random sideways
        // shift of up to half the track width.
        float stepSize = length / count;
        Vector2? lastSpawn = null;

        float offset = trackGen.GetTrackWidth()/2;

        for (int i = 0; i < count; i++)
        {
            var randomOffsetValue = UnityEngine.Random.value* offset;
            var side = (int)Mathf.Sign(UnityEngine.Random.value - 0.5f);

            Vector2 spawnVec = l.First().Pos + dir * (stepSize * i + (stepSize / 2)) + (side * randomOffsetValue * normalVec);

            // Minimum spacing from the last accepted point is max(15, 50/count) with integer
            // division: 25 for two cars, 16 for three and 15 from four on; rejected points are
            // dropped, not moved.
            if (lastSpawn == null || Vector2.Distance(lastSpawn.Value, spawnVec) >= Mathf.Max(15, 50 / count))
            {
                lastSpawn = spawnVec;
                yield return spawnVec;
            }
        }
    }

    public List<Vector3> GenerateAiPath(HullGenerator.Line longest, List<HullGenerator.Line> lines)
    {
        var index = lines.IndexOf(longest);
        if (index == -1)
        {
            Debug.LogError("StartingLine not found!");
            // Returns null when the given line is not in the list.
            return null;
        }
        // True when the line's direction points from its midpoint toward its first node; every
        // line then contributes its first node, otherwise its last.
        var invertAiLines = Vector2.Dot(longest.GetDir(), longest.First().Pos - longest.GetMidPoint()) > 0;

        List<Vector3> ai_pos = new List<Vector3>();

        // Both loops walk indices downward, starting at the given line and wrapping from index 0
        // to the end, so the route visits every line once in descending order.
        for (int i = index; i >= 0; i--)
        {
            HullGenerator.Line l = lines[i];
            ai_pos.Add(GetNode(invertAiLines, l));
        }

        for (int i = lines.Count - 1; i > index; i--)
        {
            HullGenerator.Line l = lines[i];

            ai_pos.Add(GetNode(invertAiLines, l));
        }
        return ai_pos;
    }

    private Vector3 GetNode(bool useFirst, HullGenerator.Line l)
    {
        if (!useFirst)
        {
            return l.Last().Pos.AsVec3();
        }

        return l.First().Pos.AsVec3();
    }

    private List<Vector3> SanatizePath(List<Vector3> path)
    {
        path = MergePoints(path,0).Item1;

        path = OffsetPointsToHalfedAngle(path);

        // After the first merge at the full MIN_DISTANCE and the corner easing, merging is retried
        // from the eased path with the threshold lowered by one each time while the last attempt
        // still merged something. It stops after 20 tries, and the final attempt is returned.
        int distance = 0;

        var temp = MergePoints(path,distance);
      
        int stopFuse = 0;

        while(temp.Item2 && distance < MIN_DISTANCE)
        {
            distance++;
            temp = MergePoints(path, distance);
            stopFuse++;
            if(stopFuse >= 20)
            {
                break;
            }
        }    

        return temp.Item1;
    }

    private (List<Vector3> , bool) MergePoints(List<Vector3> path,int distanceReduction)
    {
        bool touched = false;
        List<Vector3> temp = new List<Vector3>();
        bool prev = false;
        temp.Add(path[0]);
        // First and last points are always kept; a middle point within the threshold of its
        // successor is replaced by their midpoint, and the next comparison uses that merged point
        // instead of the original.
        for (int i = 1; i < path.Count-1; i++)
        {
            var curPos = path[i];

            if (prev)
            {
                curPos = temp[temp.Count - 1];
            }
            if (Vector3.Distance(curPos, path[i + 1]) > MIN_DISTANCE - distanceReduction)
            {
                temp.Add(curPos);
                prev = false;
            }
            else
            {
                temp.Add((path[i] + path[i + 1]) / 2);
                prev = true;
                touched = true;
            }
        }

        temp.Add(path[path.Count - 1]);

        return (temp, touched);
    }

    private List<Vector3> OffsetPointsToHalfedAngle(List<Vector3> path)
    {
        List<Vector3> temp = new List<Vector3>();
        temp.Add(path[0]);

        for (int i = 1; i < path.Count - 1; i++)
        {
            var dirToOld = (path[i - 1] - path[i]).normalized;
            var dirToNew = (path[i + 1] - path[i]).normalized;

            // Neighbours seen at under 60° mark a hairpin: the point moves 20 units along the
            // bisector toward them, and it is dropped entirely if the corner there is still 20° or
            // less.
            if (Vector3.Angle(dirToOld, dirToNew) < 60)
            {
                var halvedDir = (dirToOld + dirToNew).normalized;

                var movedPoint = path[i] + halvedDir * MIN_DISTANCE;

                var dirToOld2 = (path[i - 1] - movedPoint).normalized;
                var dirToNew2 = (path[i + 1] - movedPoint).normalized;

                if (Vector3.Angle(dirToOld2, dirToNew2) > MIN_DISTANCE)
                {
                    temp.Add(movedPoint);
                }
            }
            else
            {
                temp.Add(path[i]);
            }
        }
        temp.Add(path[path.Count - 1]);
        return temp;
    }

    private List<Vector3> RandomizePath(List<Vector3> path, bool pullInwards, float amount)
    {
        List<Vector3> temp = new List<Vector3>();
        foreach (var point in path)
        {
            Vector3 newPoint = new Vector3();
            if (pullInwards)
            {
                // The offset runs along the direction from the world origin to the point; a point
                // at the origin normalises to zero and stays where it is.
                newPoint = -point.normalized * amount;
            }
            else
            {
                newPoint = point.normalized * amount;
            }

            temp.Add(point + newPoint);
        }
        return temp;
    }
}
