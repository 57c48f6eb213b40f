/*
 * Tests of the pause, finished and menu screens, checking panel visibility, Time.timeScale and the
 * mixer's "volume" parameter after Escape presses and UI calls. Pausing sets the volume to -80 and
 * stops time, and resuming restores the volume that was set when the pause began.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    private static float Volume(Play play)
    {
        play.scene.mixer.GetFloat("volume", out float volume);
        return volume;
    }

    [Fact]
    public void EscapePausesAndMutes_EscapeOrContinueResumeWithTheVolumeInEffectWhenPaused()
    {
        using var play = new Play("pause");
        var car = play.Players[0];
        Play.Drive(car, 1, 0);
        // Setting -10 before pausing shows that resuming restores this value rather than a fixed
        // default.
        play.scene.mixer.SetFloat("volume", -10);

        EngineHost.PressKey(KeyCode.Escape);
        play.Frames(1);
        var position = car.transform.position;
        play.Seconds(1);
        Assert.Equal((true, 0f, -80f), (play.scene.escapePanel.activeSelf, Time.timeScale, Volume(play)));
        // With time stopped the car keeps its position even though its throttle is held.
        Assert.Equal(position, car.transform.position);

        EngineHost.PressKey(KeyCode.Escape);
        play.Frames(1);
        Assert.Equal((false, 1f, -10f), (play.scene.escapePanel.activeSelf, Time.timeScale, Volume(play)));
        play.Seconds(0.5f);
        Assert.NotEqual(position, car.transform.position);

        // Changing the volume to -20 before the next pause shows that the value restored is the
        // one from the latest pause.
        play.scene.mixer.SetFloat("volume", -20);
        EngineHost.PressKey(KeyCode.Escape);
        play.Frames(1);
        play.scene.ui.Continue();
        Assert.Equal((false, 1f, -20f), (play.scene.escapePanel.activeSelf, Time.timeScale, Volume(play)));
    }

    [Fact]
    public void FinishedShowsEachTotal_RestartStartsANewRound_AndMenuAsksForTheMenuScene()
    {
        using var play = new Play("finish", players: 2);
        play.scene.scoreManager.AddToTotalScore(1, 500);
        play.scene.ui.Finished();

        Assert.True(play.scene.finishedPanel.activeSelf);
        Assert.Equal((0f, -80f), (Time.timeScale, Volume(play)));
        // Totals are listed with players counted from 1, and only the active texts are read.
        Assert.Equal(new[] { "Player 1: 0", "Player 2: 500" },
            play.scene.playerScores.Where(text => text.gameObject.activeInHierarchy).Select(text => text.text));
        // Two Escape presses while the finished panel is up must leave the escape panel closed and
        // time still stopped.
        for (int i = 0; i < 2; i++)
        {
            EngineHost.PressKey(KeyCode.Escape);
            play.Frames(1);
        }
        Assert.Equal((false, 0f, -80f), (play.scene.escapePanel.activeSelf, Time.timeScale, Volume(play)));

        // Objects from the first round, gathered so the test can check that Restart destroys every
        // one of them.
        var oldObjects = play.Opponents.Select(car => car.gameObject).Concat(play.Players.Select(car => car.gameObject))
            .Append(GameObject.FindGameObjectWithTag(Constants.Tags.track)).Append(play.scene.environment.EnvObject).ToList();
        play.scene.ui.Restart();
        play.Frames(1);

        // After Restart, time runs again and the volume is back at 0.
        Assert.Equal((false, 1f, 0f), (play.scene.finishedPanel.activeSelf, Time.timeScale, Volume(play)));
        Assert.All(oldObjects, old => Assert.False(old));
        Assert.NotNull(GameObject.FindGameObjectWithTag(Constants.Tags.track));
        Assert.All(play.Opponents, car => Assert.True(car.Play));
        Assert.Equal(new List<float> { 0, 0 }, play.scene.scoreManager.GetScores());
        // The new round has one point text per player, two in this game.
        Assert.Equal(2, GameObject.FindGameObjectWithTag(Constants.Tags.carPointCanvas).transform.childCount);
        var car = play.Players[0];
        var position = car.transform.position;
        Play.Drive(car, 1, 0);
        play.Seconds(0.5f);
        Assert.NotEqual(position, car.transform.position);

        EngineHost.PressKey(KeyCode.Escape);
        play.Frames(1);
        // LoadMenu is called while paused, and it must reset the time scale to 1 and close the
        // escape panel.
        play.scene.ui.LoadMenu();
        Assert.Equal(("Menu", 1f, false), (EngineHost.LoadedScene, Time.timeScale, play.scene.escapePanel.activeSelf));
    }
}
