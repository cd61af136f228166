/*
 * Checks that a TweenText label, looked up by section and key, starts as the bare word one frame
 * in, gains one dot each second up to three, then wraps back to the bare word.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using net.priririx.dot.GUI;
using Xunit;

public class TweenTextTests
{
    [Fact]
    public void LoadingLabelAddsUpToThreeDotsAnIntervalApart()
    {
        Engine.Reset();
        Text label = new GameObject("LoadingLabel")
            .AddComponent<TweenText>(("section", "LoadingScreen"), ("key", "Loading")).GetComponent<Text>();
        List<string> shown = new List<string>();

        Engine.Run(Engine.FrameTime);
        shown.Add(label.text);
        for (int second = 0; second < 4; second++)
        {
            Engine.Run(1);
            shown.Add(label.text);
        }

        Assert.Equal(new[] { "Загрузка", "Загрузка.", "Загрузка..", "Загрузка...", "Загрузка" }, shown);
    }
}
