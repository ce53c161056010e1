/*
 * Base class of the tests: its constructor delivers whatever earlier tests left pending, turns
 * payments off and captures the console, and Dispose gives the console back. Parallel runs are
 * switched off because the frame loop, PlayerPrefs and Application are static and shared by every
 * test. Answered builds a screen and waits for the store's answer; Totals reads coins, gems and
 * hearts.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its screen with the example's own scene and reads what the scripts log.
public abstract class SceneTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        // Runs before capturing starts, so answers still pending from an earlier test's scene land
        // on the real console and not in this test's Output.
        ExampleScene.RunFramesUntilIdle();
        UnityPurchasing.paymentsAccepted = false;
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    protected string Output
    {
        get { return output.ToString(); }
    }

    protected static ExampleScene Answered(string screen)
    {
        ExampleScene scene = ExampleScene.Build(screen);
        ExampleScene.RunFramesUntilIdle();
        return scene;
    }

    protected static int[] Totals()
    {
        // The order is coins, gems, hearts, and the tests index into the array that way.
        return new[] { PlayerPrefs.GetInt(GameConstan.COIN), PlayerPrefs.GetInt(GameConstan.GEM), PlayerPrefs.GetInt(GameConstan.HEART) };
    }
}
