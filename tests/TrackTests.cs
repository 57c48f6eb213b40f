/*
 * Tests the track generator from a full round down to its geometry helpers. Scene tests open a
 * Play round, reduce the generator's hull to its corner positions, and compare those lists across
 * restarts: a seeded round must rebuild the same corners, and an unseeded one must differ. Hull
 * tests place nodes at random or by hand, always calling SetConvexHull before SetConcaveHull, then
 * check the loop's orientation, closure, crossings and line count. The last test checks segment
 * intersection on crossing, parallel and separated pairs.
 */
using System.Collections.Generic;
using System.Linq;
using TrackGenerator;
using TrackGenerator.HullGenerator;
using UnityEngine;
using Xunit;

public class TrackTests
{
    /// <summary>
    /// Reduces each hull line to its start position, so two layouts compare as ordered corner
    /// lists.
    /// </summary>
    private static List<Vector2> Corners(RandomTrackGenerator generator) =>
        generator.GetHull().Select(line => line.First().Pos).ToList();

    [Fact]
    public void SeededRoundBuildsAClosedTrackWithWallsPostsAndGround_AndTheSeedRepeatsIt()
    {
        using var play = new Play("monza");
        var generator = play.scene.trackGenerator;
        var hull = generator.GetHull();

        Assert.NotNull(generator.Seed);
        Assert.True(hull.Count >= 3);
        for (int i = 0; i < hull.Count; i++)
        {
            // The modulo wraps the last line back to the first, so this checks that the loop
            // closes as well as that neighbouring lines join.
            Assert.Equal(hull[i].Last().Pos, hull[(i + 1) % hull.Count].First().Pos);
        }
        var borders = GameObject.FindGameObjectsWithTag(Constants.Tags.border);
        // Borders must include at least one object with a box collider and at least one with a
        // capsule collider.
        Assert.Contains(borders, b => b.GetComponent<BoxCollider>() != null);
        Assert.Contains(borders, b => b.GetComponent<CapsuleCollider>() != null);
        Assert.NotEmpty(GameObject.FindGameObjectWithTag(Constants.Tags.track).GetComponent<MeshFilter>().mesh.triangles);

        var first = Corners(generator);
        // One frame runs after the restart before the corners are read again.
        play.scene.ui.Restart();
        play.Frames(1);
        Assert.Equal(first, Corners(generator));
        // After the restart there must be exactly one track object, not an extra one added beside
        // the old track.
        Assert.Single(GameObject.FindGameObjectsWithTag(Constants.Tags.track));
    }

    [Fact]
    public void UnseededRoundsDiffer_GoodSeedsArePicked_AndRejectedLayoutsAreRetried()
    {
        using var play = new Play("");
        var generator = play.scene.trackGenerator;
        Assert.Null(generator.Seed);
        var first = Corners(generator);
        play.scene.ui.Restart();
        play.Frames(1);
        var second = Corners(generator);
        Assert.NotEqual(first, second);
        // The seed drawn for an unseeded round rebuilds it.
        generator.SetSeed((int)Play.Field(generator, "seed"));
        generator.UseSeed(true);
        generator.GenerateNewPath();
        Assert.Equal(second, Corners(generator));

        // The good seeds other than 2712 are string hashes, which vary between processes, so a
        // picked seed's layout may be rejected and replaced by a fresh seed.
        var goodSeeds = (List<int>)Play.Field(generator, "goodSeeds");
        // At least one of ten draws must land on a seed from the good-seed list.
        Assert.Contains(Enumerable.Range(0, 10).Select(i =>
        {
            generator.GenerateNewPath(true);
            return (int)Play.Field(generator, "seed");
        }), goodSeeds.Contains);

        // Many layouts have borders shorter than 450 and are retried.
        SceneBuilder.Set(generator, "minTrackLength", 450f);
        generator.GenerateNewPath();
        play.Frames(1);
        var inner = (List<Line>)Play.Field(generator, "innerDone");
        // No line may appear twice in the finished inner border.
        Assert.Equal(inner.Count, inner.Distinct().Count());
        Assert.True(inner.Sum(line => line.GetLength()) >= 450);
        Assert.Single(GameObject.FindGameObjectsWithTag(Constants.Tags.track));
    }

    /// <summary>
    /// Shoelace formula, where a positive result means counter-clockwise; for the unit square
    /// (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1 and 0, giving 2/2 = 1.
    /// </summary>
    private static float SignedArea(List<Line> loop) =>
        loop.Sum(l => l.First().x * l.Last().y - l.Last().x * l.First().y) / 2;

    [Theory]
    [InlineData(-1f)]
    [InlineData(0f)]
    [InlineData(0.6f)]
    public void HullIsAClosedCounterClockwiseLoopWithoutCrossings(float concavity)
    {
        var random = new System.Random(7);
        for (int round = 0; round < 20; round++)
        {
            var nodes = Enumerable.Range(0, 20).Select(i => new Node(random.Next(-80, 80), random.Next(-80, 80), i)).ToList();
            var hull = new Hull();
            hull.SetConvexHull(nodes);
            // Concavity -1 serves as the convex baseline that the concave loop is measured
            // against.
            var convex = hull.SetConcaveHull(-1, 40);
            var loop = hull.SetConcaveHull(concavity, 40);

            Assert.True(SignedArea(loop) > 0);
            Assert.True(loop.Count >= convex.Count);
            if (concavity == -1) Assert.Equal(convex.Count, loop.Count);
            for (int i = 0; i < loop.Count; i++)
            {
                Assert.Same(loop[i].Last(), loop[(i + 1) % loop.Count].First());
                // Starting j at i+2 skips the next line, which shares an endpoint with line i and
                // would count as touching.
                for (int j = i + 2; j < loop.Count; j++)
                {
                    // The first and last lines also share a node, because the loop closes between
                    // them.
                    if (i == 0 && j == loop.Count - 1) continue;
                    Assert.False(LineIntersectionFunctions.LineSegmentsIntersection(loop[i], loop[j], out _));
                }
            }
        }
    }

    [Fact]
    public void ConcaveHullDigsInTowardAnInnerNodeNearAnEdge()
    {
        var inner = new Node(0, 50, 4);
        var hull = new Hull();
        hull.SetConvexHull(new List<Node> { new Node(-60, -60, 0), new Node(60, -60, 1), new Node(60, 60, 2), new Node(-60, 60, 3), inner });

        // The node at (0,50) lies 10 inside the top edge; it joins the loop at concavity 0 with 40
        // as the second argument, but not when that argument is 5.
        Assert.Equal(4, hull.SetConcaveHull(-1, 40).Count);
        var loop = hull.SetConcaveHull(0, 40);
        Assert.Equal(5, loop.Count);
        Assert.Contains(loop, line => line.First() == inner);
        Assert.Equal(4, hull.SetConcaveHull(0, 5).Count);
    }

    private static Line L(float x1, float y1, float x2, float y2) => new Line(new Node(x1, y1, 0), new Node(x2, y2, 1));

    [Fact]
    public void SegmentIntersection_CrossingParallelAndApart()
    {
        // The two diagonals of the 10 by 10 square cross at its centre, (5,5).
        Assert.True(LineIntersectionFunctions.LineSegmentsIntersection(L(0, 0, 10, 10), L(0, 10, 10, 0), out var point));
        Assert.Equal(new Vector2(5, 5), point);
        Assert.False(LineIntersectionFunctions.LineSegmentsIntersection(L(0, 0, 10, 0), L(0, 1, 10, 1), out _));
        // These segments neither touch nor overlap anywhere along their lengths.
        Assert.False(LineIntersectionFunctions.LineSegmentsIntersection(L(0, 0, 1, 1), L(5, 0, 6, -3), out _));
    }
}
