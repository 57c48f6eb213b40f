/*
 * Tests of the player cars: drift detection and scoring, how contact raises the multiplier,
 * pickups, spawn positions, how the camera follows several players, and challenge-mode totals.
 * Most tests first move a car onto open grass with Alone so nothing else touches it. They then
 * drive it through the input axes or set its Rigidbody velocity, and read the score, the event bus
 * and the UI texts.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    /// <summary>The player's car, moved onto the grass away from the track and the opponents.</summary>
    private static (CarBehavior, Score) Alone(Play play, int player = 0)
    {
        // Players are spaced 40 apart in x, so players 0, 1 and 2 stand at x 300, 340 and 380. Two
        // frames let the car settle after being moved.
        var car = play.Players[player];
        car.transform.position = new Vector3(300 + 40 * player, 0.5f, 300);
        play.Frames(2);
        return (car, car.GetComponent<Score>());
    }

    private static Text PointText(int index) =>
        GameObject.FindGameObjectWithTag(Constants.Tags.carPointCanvas).transform.GetChild(index).GetComponent<Text>();

    [Fact]
    public void ADriftCountsPoints_GrowsTheMultiplierEveryTwoSeconds_AndBanksThePointsWhenItEnds()
    {
        using var play = new Play("drift");
        var (car, score) = Alone(play);
        Play.Drive(car, 1, 0);
        play.Seconds(1.5f);
        Play.Drive(car, 1, 1);
        // Full steering for up to 60 frames is taken as enough to start a drift; the test goes on
        // from the frame it begins.
        for (int frame = 0; frame < 60 && !car.IsDrifting(); frame++) play.Frames(1);
        // After 2.2 seconds of drifting the multiplier has grown once, from 1 to 2.
        play.Seconds(2.2f);

        Assert.True(car.IsDrifting());
        Assert.Equal(2, score.multiplier);
        Assert.True(score.currentScore > 0);
        // The point text shows the current score, then the multiplier on the next line.
        Assert.Equal(score.currentScore + "\n2", PointText(0).text);
        Assert.Equal("FFE377", ColorUtility.ToHtmlStringRGB(PointText(0).color));
        Assert.Single(EngineHost.Played(play.scene.sound));

        Play.Drive(car, 0, 0);
        float last = 0;
        // The last score seen before the frame in which the drift ends is the amount expected to
        // be banked.
        while (car.IsDrifting())
        {
            last = score.currentScore;
            play.Frames(1);
        }
        Assert.Equal(new List<float> { last }, play.scene.scoreManager.GetScores());
        Assert.Equal((0f, 1), (score.currentScore, score.multiplier));
        // One more frame is needed before the score text shows the banked total.
        play.Frames(1);
        Assert.Equal(last.ToString(), play.scene.scoreTexts[0].text);
    }

    [Fact]
    public void DriftBeginsAndEndsOnceOnTheSidewaysSpeedsEdges_StashingBeforeTheEndCallbacks()
    {
        using var play = new Play("edges");
        var (car, _) = Alone(play);
        var events = new List<string>();
        car.AddOnBeginDriftCallback(() => events.Add("begin"));
        car.AddOnEndDriftCallback(() => events.Add("end"));
        Eventbus.Instance.Suscribe<PointsStashEvent>((sender, e) => events.Add(e.GetGameObject == car.gameObject ? "stash" : "other"));
        var body = car.GetComponent<Rigidbody>();

        // A sideways speed of 3 stays below the drift threshold, so no event fires in half a
        // second.
        body.velocity = car.transform.right * 3;
        play.Seconds(0.5f);
        Assert.Empty(events);

        body.velocity = car.transform.right * 20;
        play.Seconds(2);
        // One drift gives exactly one begin and one end, and its points stash is published before
        // the end callbacks run.
        Assert.Equal(new List<string> { "begin", "stash", "end" }, events);
    }

    [Theory]
    [InlineData(Constants.Tags.border, 1)]
    [InlineData(Constants.Tags.aiCar, 3)]
    [InlineData(Constants.Tags.playerCar, 6)]
    [InlineData(Constants.Tags.obstacle, 0)]
    public void ContactWithAWallAnOpponentOrAPlayerRaisesTheMultiplierWithASound(string tag, int gain)
    {
        using var play = new Play("contact");
        var (car, score) = Alone(play);
        // The box is placed 2 to the car's right, close enough to touch it within three frames.
        Play.Box(tag, car.transform.position + car.transform.right * 2);
        play.Frames(3);

        Assert.Equal(1 + gain, score.multiplier);
        // A sound plays only for contacts that raise the multiplier, so the obstacle case expects
        // none.
        Assert.Equal(gain == 0 ? 0 : 1, EngineHost.Played(play.scene.sound).Count);
    }

    [Fact]
    public void APickupAddsTenThousandToTheTotalOfThePlayerWhoTouchesIt_AndGoes()
    {
        using var play = new Play("pickup", players: 2);
        // The pickup goes to the second player, so the first total stays 0.
        play.scene.pickup.transform.position = play.Players[1].transform.position;
        play.Frames(2);

        Assert.Equal(new List<float> { 0, 10000 }, play.scene.scoreManager.GetScores());
        Assert.False(play.scene.pickup);
    }

    [Fact]
    public void PlayersSpawnOnTheStartLineNumberedFromZero_AndTheCameraCentresOnThemAndZoomsOutAsTheyPart()
    {
        using var play = new Play("camera", players: 3);
        var hull = play.scene.trackGenerator.GetHull();
        var start = hull.OrderByDescending(line => line.GetLength()).First();
        var players = play.Players;
        Assert.Equal(new[] { 0, 1, 2 }, players.Select(car => car.GetPlayerNumber()));
        foreach (var car in players)
        {
            var p = new Vector2(car.transform.position.x, car.transform.position.z);
            // Each car lies on the start line: its offset from the line's first point has almost
            // no part along the line's normal.
            Assert.True(Mathf.Abs(Vector2.Dot(p - start.First().Pos, start.GetNormal())) < 0.01f);
        }
        Assert.Equal(3, play.scene.scoreTexts.Count(text => text.gameObject.activeInHierarchy));

        Alone(play, 0);
        Alone(play, 1);
        Alone(play, 2);
        // The focus is the mean of the three cars: x (300 + 340 + 380) / 3 = 340. After player 2
        // moves to 500 it becomes (300 + 340 + 500) / 3 = 380.
        Assert.Equal(new Vector3(340, 0, 300), play.scene.camFocus.transform.position);
        float near = play.scene.vcam.m_Lens.FieldOfView;
        players[2].transform.position = new Vector3(500, 0.5f, 300);
        play.Frames(1);
        Assert.Equal(new Vector3(380, 0, 300), play.scene.camFocus.transform.position);
        Assert.True(play.scene.vcam.m_Lens.FieldOfView > near + 5);
        var body = (CinemachineTransposer)play.scene.vcam.GetCinemachineComponent(CinemachineCore.Stage.Body);
        // Besides the wider field of view, the follow offset must have risen above 50.
        Assert.True(body.m_FollowOffset.y > 50);
    }

    [Theory]
    [InlineData(true, 2)]
    [InlineData(false, 3)]
    public void InChallengeModeASpawnBeyondThePlayerCountGetsNoTotal(bool challenge, int totals)
    {
        using var play = new Play("challenge", players: 2, challenge: challenge);
        // A spawn event for a third object, past the two players, gets a total only outside
        // challenge mode.
        Eventbus.Instance.Publish(this, new PlayerSpawnedEvent(new GameObject("Late")));

        Assert.Equal(totals, play.scene.scoreManager.GetScores().Count);
    }
}
