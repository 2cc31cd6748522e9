using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job played through the scene that example/ builds, from an input script.</summary>
public class GameTests
{
    /// <summary>Plays the input lines and returns the trace.</summary>
    static List<string> Run(params string[] input)
    {
        var trace = new StringWriter();
        Play.Run(input, trace);
        return trace.ToString().Split('\n').Where(line => line.Length > 0).ToList();
    }

    static string At(List<string> trace, string time) => trace.First(line => line.StartsWith("t=" + time + " "));

    [Fact]
    public void Fire1_on_the_menu_fades_removes_the_menu_and_starts_the_intro()
    {
        var trace = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 end");
        Assert.Contains("status=menu ", trace[1]);
        Assert.Contains("shown=ui-menu,", trace[1]);
        Assert.Contains("status=menuTransition", At(trace, "0.62"));
        Assert.Contains("shown=overlay,ui-menu,", At(trace, "1.00"));
        Assert.Contains("shown=overlay,treasure", At(trace, "2.00"));
        Assert.Contains("shown=ui-cut-scene,treasure", At(trace, "3.00"));
        Assert.Contains("p1=(-5.13,0.00)", At(trace, "4.00"));
    }
}
