using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using Object = UnityEngine.Object;

// The engine stand-in's rules the game rests on: coroutines under a time scale, Instantiate, scene loads, PlayerPrefs.
public class EngineTests : IDisposable
{
    private class Chain : MonoBehaviour
    {
        public bool ready;
        public List<string> steps = new List<string>();
        public float waitedFrom;
        public float waitedTo;

        private IEnumerator Start()
        {
            steps.Add("start");
            yield return new WaitUntil(() => ready);
            waitedFrom = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(2f);
            waitedTo = Time.realtimeSinceStartup;
            yield return StartCoroutine(Inner());
            steps.Add("done");
        }

        private IEnumerator Inner()
        {
            yield return new WaitForEndOfFrame();
            steps.Add("inner");
        }
    }

#pragma warning disable CS0649 // set by the engine's placeholders
    private class Node : MonoBehaviour
    {
        public GameObject child;
        public Node partner;
        public Node outside;
        public List<Node> nodes;
    }
#pragma warning restore CS0649

    private class Marker : MonoBehaviour
    {
    }

    public EngineTests()
    {
        StandInDevice.Reset();
    }

    public void Dispose()
    {
        StandInDevice.Reset();
    }

    [Fact]
    public void CoroutineChainFollowsWaitUntilAndScaledWaitForSeconds()
    {
        Chain chain = new GameObject("chain").AddComponent<Chain>();
        Time.timeScale = 2f;
        StandInDevice.RunSeconds(1f);
        Assert.Equal(new[] { "start" }, chain.steps);

        chain.ready = true;
        StandInDevice.RunSeconds(2f);
        Assert.Equal(1f, chain.waitedTo - chain.waitedFrom, 1);
        Assert.Equal(new[] { "start", "inner", "done" }, chain.steps);
    }

    [Fact]
    public void InstantiateRepointsReferencesInsideTheClone()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Node");
        Node node = prefab.GetComponent<Node>();
        node.outside = new GameObject("outside").AddComponent<Node>();
        node.partner.partner = node;
        node.nodes.Add(node.partner);

        GameObject clone = Object.Instantiate(prefab);
        Node copy = clone.GetComponent<Node>();

        Assert.NotSame(node, copy);
        Assert.Same(clone.transform.GetChild(0), copy.child.transform);
        Assert.NotSame(node.partner, copy.partner);
        Assert.Same(copy, copy.partner.partner);
        Assert.Same(copy.partner, copy.nodes[0]);
        Assert.Same(node.outside, copy.outside);
        Assert.True(clone.activeInHierarchy);
        Assert.False(prefab.activeInHierarchy);
    }

    [Fact]
    public void SceneLoadKeepsDontDestroyOnLoadObjects()
    {
        GameObject kept = null, dropped = null, loaded = null;
        SceneManager.Register(0, () =>
        {
            kept = new GameObject("kept");
            kept.AddComponent<Marker>();
            new GameObject("keptChild").transform.SetParent(kept.transform);
            Object.DontDestroyOnLoad(kept);
            dropped = new GameObject("dropped");
        });
        SceneManager.Register(1, () => loaded = new GameObject("loaded"));

        SceneManager.LoadScene(0);
        StandInDevice.RunFrames(1);
        AsyncOperation operation = SceneManager.LoadSceneAsync(1);
        StandInDevice.RunFrames(1);

        Assert.True(operation.isDone);
        Assert.True(kept != null && kept.transform.GetChild(0).gameObject != null);
        Assert.True(dropped == null);
        Assert.True(loaded != null);
    }

    [Fact]
    public void PlayerPrefsSurviveARestart()
    {
        string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        string dir = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        try
        {
            PlayerPrefs.SetString("save", "gold=5");
            PlayerPrefs.Save();
            StandInDevice.Reset();
            Assert.Equal("gold=5", PlayerPrefs.GetString("save", ""));
            Assert.True(File.Exists(Path.Combine(dir, "playerprefs.json")));
        }
        finally
        {
            StandInDevice.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", old);
            Directory.Delete(dir, true);
        }
    }
}
