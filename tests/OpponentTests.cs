/*
 * Tests of the opponent cars. Each test builds a seeded game through Play, advances it frame by
 * frame and reads private state such as "nodes" and "currentNode" by reflection. Together they
 * check where opponents spawn against the track hull and that they lap their own paths. They also
 * cover swerving from what a side ray meets, the hunter, ambulance and van reactions to a nearby
 * player, the ambulance limit per difficulty level, and how SanatizePath merges and widens points.
 */
using System.Collections.Generic;
using System.Linq;
using TrackGenerator.HullGenerator;
using UnityEngine;
using Xunit;

public class OpponentTests
{
    /// <summary>
    /// Distance in the ground plane (x, z) from a point to the segment from a line's first entry to
    /// its last. Clamping t to 0..1 makes points past either end measure to that end: with a at (0,
    /// 0), edge (10, 0) and the point at (15, 3), t is 1.5 clamped to 1, giving the distance to
    /// (10, 0), about 5.83.
    /// </summary>
    private static float DistanceToLine(Vector3 p, Line line)
    {
        Vector2 point = new Vector2(p.x, p.z), a = line.First().Pos, edge = line.Last() - line.First();
        float t = Mathf.Clamp(Vector2.Dot(point - a, edge) / Vector2.Dot(edge, edge), 0, 1);
        return Vector2.Distance(point, a + edge * t);
    }

    [Fact]
    public void OpponentsSpawnBesideTheLinesButTheLongest_AndDriveTheirOwnPathsInLaps()
    {
        using var play = new Play("laps", players: 0);
        var hull = play.scene.trackGenerator.GetHull();
        // The longest hull line serves as the start line, and no opponent may have it as its
        // nearest line.
        var start = hull.OrderByDescending(line => line.GetLength()).First();
        var cars = play.Opponents;
        Assert.NotEmpty(cars);
        foreach (var car in cars)
        {
            Assert.True(car.Play);
            var nearest = hull.OrderBy(line => DistanceToLine(car.transform.position, line)).First();
            Assert.NotSame(start, nearest);
            // The 0.01 tolerance allows for rounding when a car sits exactly on the track's edge.
            Assert.True(DistanceToLine(car.transform.position, nearest) <= play.scene.trackGenerator.GetTrackWidth() / 2 + 0.01f);
        }
        // Distinct first nodes mean no two opponents begin their path at the same point.
        var paths = cars.Select(car => (List<Vector3>)Play.Field(car, "nodes")).ToList();
        Assert.All(paths, path => Assert.True(path.Count >= 3));
        Assert.Equal(paths.Count, paths.Select(path => path[0]).Distinct().Count());

        // A lap is counted when a car's currentNode falls below the value seen the frame before,
        // which happens when its index wraps to the start. The loop allows at most 3600 frames, 60
        // seconds at 60 frames a second, and stops once every car has lapped.
        var lapped = new HashSet<AICarBehavior>();
        var last = cars.ToDictionary(car => car, car => 0);
        for (int frame = 0; frame < 60 * 60 && lapped.Count < cars.Count; frame++)
        {
            play.Frames(1);
            foreach (var car in cars)
            {
                int node = (int)Play.Field(car, "currentNode");
                if (node < last[car]) lapped.Add(car);
                last[car] = node;
            }
        }
        Assert.Equal(cars.Count, lapped.Count);
        // Driving the laps must have left at least one skidmark section.
        Assert.NotEmpty(play.scene.skidmarks.Sections);
    }

    /// <summary>A car of that prefab at (x, 0.1, 300) facing +z, turning right toward its path.</summary>
    private static AICarBehavior Driving(Play play, int prefab, float x)
    {
        // Both path points lie at larger x on the same z, which is to the right of a car facing
        // +z.
        var car = Object.Instantiate(play.scene.aiCarPrefabs[prefab], new Vector3(x, 0.1f, 300), Quaternion.identity);
        car.SetAIPath(new List<Vector3> { new Vector3(x + 900, 0, 300), new Vector3(x + 1000, 0, 300) });
        car.StartDriving();
        return car;
    }

    [Theory]
    [InlineData(Constants.Tags.border, true)]
    [InlineData(Constants.Tags.obstacle, true)]
    [InlineData(Constants.Tags.aiCar, true)]
    [InlineData(Constants.Tags.pickup, false)]
    public void ACarSwervesAwayFromAWallCarOrObstacleItsSideRayMeets(string tag, bool swerves)
    {
        // Two cars of the same prefab run 60 apart, so the free one shows how far a car turns with
        // nothing on its ray.
        using var play = new Play("swerve", players: 0);
        var free = Driving(play, 2, 300);
        var blocked = Driving(play, 2, 360);
        // On the ray 30 degrees to the right of straight ahead, 10 away.
        Play.Box(tag, blocked.transform.position + Quaternion.Euler(0, 30, 0) * Vector3.forward * 10);
        play.Frames(10);

        // Both cars turn right toward their paths. A blocked car that swerves ends with a smaller
        // forward x than the free one by more than 0.02, while a pickup on the ray leaves no such
        // gap.
        Assert.Equal(swerves, blocked.transform.forward.x < free.transform.forward.x - 0.02f);
    }

    [Fact]
    public void AHunterTurnsOnAPlayerInRange_AndDrivesOnWhenThePlayerIsGone()
    {
        using var play = new Play("hunt");
        var hunter = play.Opponent("Taxi");
        var player = play.Players[0];
        var right = hunter.transform.right;
        // With one player 15 to its right, the hunter is in range at once.
        player.transform.position = hunter.transform.position + right * 15;
        play.Frames(2);

        // Hunting shows as the AICarBehavior being disabled while the car's forward has turned
        // toward the player's side.
        Assert.False(hunter.enabled);
        Assert.True(Vector3.Dot(hunter.transform.forward, right) > 0.02f);

        // Moving the player 500 away along z takes it out of range, and two frames later the path
        // driving is enabled again.
        player.transform.position += new Vector3(0, 0, 500);
        play.Frames(2);
        Assert.True(hunter.enabled);
    }

    [Fact]
    public void TheAmbulanceDropsAnObstacleBehindItUnderEnvObject_AtMostOnePerCooldown()
    {
        using var play = new Play("drop");
        var ambulance = play.Opponent("Ambulance");
        var player = play.Players[0];
        var drops = new List<float>();
        while (Time.time < 10)
        {
            // The player is kept 12 behind the ambulance every frame, so only the cooldown limits
            // how often it drops.
            player.transform.position = ambulance.transform.position - ambulance.transform.forward * 12;
            play.Frames(1);
            // A rise in the count of obstacle children under EnvObject records the time of a new
            // drop.
            if (play.UnderEnvObject(Constants.Tags.obstacle) > drops.Count) drops.Add(Time.time);
        }
        // The cooldown is 3 s, counted from the start of the game.
        Assert.Equal(3, drops.Count);
        Assert.InRange(drops[0], 3, 3.1f);
        // Zip pairs each drop after the first with the one before it, so every gap must lie
        // between 3 and 3.1 seconds.
        Assert.All(drops.Skip(1).Zip(drops), pair => Assert.InRange(pair.First - pair.Second, 3, 3.1f));
    }

    [Fact]
    public void APlayerTouchingTheVanGetsOilSpilledUnderEnvObject_ThenNoneForFiveSeconds()
    {
        using var play = new Play("oil");
        var van = play.Opponent("Van");
        // A spawn chance of 1 makes every touch spill, so only the five-second wait can block one.
        SceneBuilder.Set(van.GetComponent<SpawnOilBehavior>(), "spawnChance", 1f);
        var player = play.Players[0];
        var spills = new List<int>();
        for (int touch = 0; touch < 7; touch++)
        {
            player.transform.position = van.transform.position;
            play.Frames(2);
            spills.Add(play.UnderEnvObject(Constants.Tags.oil));
            player.transform.position += new Vector3(0, 0, 500);
            play.Seconds(1);
        }
        // Each round takes about 62 frames. Touches two to five fall within five seconds of the
        // first and add nothing, and the sixth, about 5.2 seconds (5 × 62 frames) after it, adds
        // the second spill.
        Assert.Equal(new List<int> { 1, 1, 1, 1, 1, 2, 2 }, spills);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(4)]
    public void SpawnedAmbulancesStayWithinTheDifficultysLimit(int level)
    {
        using var play = new Play("ambulance", players: 0);
        Difficulty.Instance.SetDifficulty(level);
        int limit = Difficulty.Instance.getModifier(DifProperty.MAX_AMBULANCE_COUNT);
        var hull = play.scene.trackGenerator.GetHull();
        // Repeating the hull six times gives enough spawn lines to produce more than 20 cars, so
        // the ambulance cap is actually reached.
        var lines = Enumerable.Range(0, 6).SelectMany(i => hull).ToList();
        var spawner = new AiSpawnHelper(0, play.scene.aiCarPrefabs, play.scene.trackGenerator);

        var cars = spawner.GenerateSpawnPointsForAi(lines, null).ToList();
        Assert.True(cars.Count > 20);
        // Exactly the limit must appear, and a Truck shows that other prefabs still fill the rest.
        Assert.Equal(limit, cars.Count(car => car.name.StartsWith("Ambulance")));
        Assert.Contains(cars, car => car.name.StartsWith("Truck"));
    }

    [Fact]
    public void SanitisingMergesClosePointsAndWidensSharpCorners()
    {
        // One null prefab and no track generator are enough here, since the test only calls
        // SanatizePath through reflection.
        var spawner = new AiSpawnHelper(0, new List<AICarBehavior> { null }, null);
        List<Vector3> Sanitised(params Vector3[] path) => (List<Vector3>)Play.Call(spawner, "SanatizePath", path.ToList());

        // The points at 50 and 55 are only 5 apart, so sanitising must drop or merge one of them
        // while keeping both ends.
        var merged = Sanitised(new Vector3(0, 0, 0), new Vector3(50, 0, 0), new Vector3(55, 0, 0), new Vector3(100, 0, 0), new Vector3(150, 0, 0));
        Assert.Equal(new Vector3(0, 0, 0), merged.First());
        Assert.Equal(new Vector3(150, 0, 0), merged.Last());
        Assert.DoesNotContain(new Vector3(50, 0, 0), merged);
        Assert.All(merged.Skip(1).Zip(merged), pair => Assert.True(Vector3.Distance(pair.First, pair.Second) > 20));

        // A 37 degree corner at (50, 0, 0) moves 20 along its bisector.
        var corner = Sanitised(new Vector3(0, 0, 0), new Vector3(50, 0, 0), new Vector3(10, 0, 30));
        Assert.Equal(3, corner.Count);
        // The moved corner must lie more than 19.9 from its old place, on the inner side of the
        // turn.
        Assert.True(Vector3.Distance(corner[1], new Vector3(50, 0, 0)) > 19.9f && corner[1].x < 50 && corner[1].z > 0);
    }
}
