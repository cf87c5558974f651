using System.IO;
using UnityEngine;
using Xunit;

public class LauncherTests
{
    public LauncherTests()
    {
        TestHost.Reset();
    }

    [Fact]
    public void StartsThroughTheSampleUpdateToTheGame()
    {
        GameObject root = TestHost.StartLauncher();
        TestHost.RunUntil(() => TestHost.State == LauncherState.EGameRunning);
        TestHost.RunFrames(2);
        Assert.True(root == null);
        Assert.StartsWith("big=1;small=2;", File.ReadAllText(TestHost.Save + "version.txt"));
        Assert.True(File.Exists(TestHost.Save + "data/pack/one.txt"));
        Assert.True(File.Exists(TestHost.Save + "res/bundle.txt"));
    }
}
