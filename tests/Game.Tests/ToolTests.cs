using System.Collections.Generic;
using System.IO;
using Lib.RapidSheetData;
using Lib.RapidSheetData.Examples;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

// The reusable pieces and editor tools, run as their users run them: a script calling them, or a scene object
// driven by the device's input.
public class ToolTests
{
    public ToolTests()
    {
        StandInDevice.Reset();
        // xUnit builds a new instance per test, so each test gets its own directory named by a
        // dashless GUID. Data written by one test then can't be read by another.
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tools-" + System.Guid.NewGuid().ToString("N")));
    }

    [Fact]
    public void TweenManagerDrivesEveryKindOfTweenAndCancelsThem()
    {
        new GameObject("SimpleTweenManager").AddComponent<SimpleTweenManager>();
        var owner = new GameObject("owner");
        float number = 0f;
        int whole = 0;
        Vector2 point = Vector2.zero;
        Color color = Color.black;
        // Duration 1 s, no delay and linear easing, so halfway through the values sit halfway
        // along.
        SimpleTweenHandler handler = SimpleTweenManager.CreateTweener(owner, SimpleTweenManager.Timing.BeforeUpdate, 1f, 0f, EasingObject.Linear);
        handler.CreateTween(0f, 10f, v => number = v);
        handler.CreateTween(0, 4, v => whole = v);
        handler.CreateTween(Vector2.zero, new Vector2(2f, 4f), v => point = v);
        handler.CreateTween(Color.black, Color.white, v => color = v);
        handler.CreateTween(Vector3.zero, new Vector3(3f, 0f, 0f), null, owner.transform, SimpleTweenManager.TransformTween.Position);
        StandInDevice.RunSeconds(0.5f);
        // At 0.5 s, 0 to 10 gives about 5. The range allows for frame steps.
        Assert.InRange(number, 4f, 6f);
        StandInDevice.RunSeconds(1f);
        // By 1.5 s, every tween kind has clamped exactly to its end value, including the transform
        // position tween.
        Assert.Equal((10f, 4, new Vector2(2f, 4f), Color.white, 3f), (number, whole, point, color, owner.transform.position.x));

        float cancelled = 0f;
        SimpleTweenHandler cancel = SimpleTweenManager.CreateTweener(owner, SimpleTweenManager.Timing.AfterUpdate, 1f, 0f, EasingObject.Linear);
        cancel.CreateTween(0f, 10f, v => cancelled = v);
        // Cancelled before any frame runs, so its setter is never called.
        SimpleTweenManager.CancelTweener(cancel);
        var doomed = new GameObject("doomed");
        float orphan = 0f;
        SimpleTweenManager.CreateTweener(doomed, SimpleTweenManager.Timing.BeforeUpdate, 1f, 0f, EasingObject.Linear).CreateTween(0f, 10f, v => orphan = v);
        // Destroying the owner stops its tween, so orphan stays 0.
        Object.DestroyImmediate(doomed);
        StandInDevice.RunSeconds(1.5f);
        Assert.Equal((0f, 0f), (cancelled, orphan));
    }

    [Fact]
    public void BetterOutlineDrawsEightOffsetCopiesBeneathTheText()
    {
        var text = new GameObject("label").AddComponent<Text>();
        var outline = text.gameObject.AddComponent<BetterOutline>();
        outline.effectDistance = new Vector2(1f, 2f);
        var glyph = new List<UIVertex>();
        for (int i = 0; i < 6; i++)
        {
            glyph.Add(new UIVertex { position = new Vector3(i, 0f, 0f), color = new Color32(255, 255, 255, 255) });
        }
        var mesh = new VertexHelper();
        // Six vertices form two triangles of a single glyph.
        mesh.AddUIVertexTriangleStream(glyph);
        outline.ModifyMesh(mesh);
        var result = new List<UIVertex>();
        mesh.GetUIVertexStream(result);
        // Eight offset copies plus the original gives 9 times 6, which is 54 vertices.
        Assert.Equal(54, result.Count);
        // Index 24 is vertex 0 of the fifth copy. Vertex 0 sits at the origin, so the copy's
        // offset here is (-1, 0).
        Assert.Equal(new Vector3(-1f, 0f, 0f), result[24].position);
        // Index 47 is vertex 5 of the eighth copy: (5, 0) moved by (0, 2).
        Assert.Equal(new Vector3(5f, 2f, 0f), result[47].position);
        // The last six vertices are the unchanged original, so it is drawn after, and above, every
        // copy.
        Assert.Equal(glyph[5].position, result[53].position);
    }

    [Fact]
    public void SheetExamplesReadTheirRowsAndPrintThem()
    {
        RSDAsset asset = ScriptableObject.CreateInstance<RSDAsset>();
        GameDOB game = asset.GetSheet<GameDOB>("GameDOB")[0];
        List<LevelDOB> levels = asset.GetSheet<LevelDOB>("LevelDOB");
        List<ItemDOB> items = asset.GetSheet<ItemDOB>("ItemDOB");
        Assert.Equal((500, 120.5f, "level1"), (game.PlayerInitGold, game.DaytimeLength, game.StartingLevel));
        Assert.Contains("<b>LevelName:</b> Cave\n", levels[1].ToString());
        Assert.Contains("<b>Name:</b> Sword\n", items[0].ToString());

        Assert.Equal("null", ExampleRSDUtils.ListToString((List<ItemDOB>)null));
        Assert.Equal("", ExampleRSDUtils.ListToString(new ItemDOB[0]));
        // Null items print as "null", an empty list prints as an empty string, and entries are
        // joined with ", ".
        Assert.Equal("1, null, 3", ExampleRSDUtils.ListToString(new List<string> { "1", null, "3" }));
    }

    [Fact]
    public void ExampleSceneShowsItsPopupAndItsRecycledList()
    {
        new GameObject("UEExampleUI").AddComponent<UEExampleUI>();
        GameRun.Do("tap UEExampleUI.OnClickShowPopup", "wait 1");
        Assert.True(UEPopup.HasPopup);

        var prefab = Resources.Load<GameObject>("Prefabs/UEExampleListItem").GetComponent<UEExampleListItem>();
        new GameObject("label").transform.SetParent(prefab.transform);
        prefab.gameObject.transform.GetChild(0).gameObject.AddComponent<Text>();
        var list = new GameObject("List", typeof(ScrollRect), typeof(UEExampleListHandler));
        // itemPrefab is a private instance field, so it is set by reflection before the handler's
        // first frame.
        typeof(UEExampleListHandler).GetField("itemPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(list.GetComponent<UEExampleListHandler>(), prefab.gameObject);
        StandInDevice.RunFrames(1);
        Transform rows = list.GetComponent<ScrollRect>().content;
        Assert.Equal(200, rows.childCount);
        // Labels are 1-based, so row index 199 shows 200.
        Assert.Equal("INDEX : 200", rows.GetChild(199).GetComponentInChildren<Text>().text);

        Assert.Equal("<color=#FF0000>HP</color>", UETool.ConvertToColorRichText(Color.red, "HP"));
    }

    [Fact]
    public void CaptureToolsWritePngsOfTheScreenOnKeyC()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("capture").AddComponent<TransparencyCaptureToFile>();
        var building = new GameObject("building").AddComponent<CaptureBuildingToFile>();
        new GameObject("wall").transform.SetParent(building.transform);
        GameRun.Do("key C", "wait 1");
        string[] files = Directory.GetFiles(Application.persistentDataPath, "*.png");
        // One key press writes five PNGs. The file named wall_315.png comes from the building's
        // child object.
        Assert.Equal(5, files.Length);
        Assert.Contains(files, f => Path.GetFileName(f) == "wall_315.png");
        byte[] png = File.ReadAllBytes(files[0]);
        // The first four bytes are the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[0..4]);
        // In a PNG, width and height are stored big-endian at byte offsets 16 and 20 of the IHDR
        // chunk.
        Assert.Equal((Screen.width, Screen.height), (BigEndian(png, 16), BigEndian(png, 20)));
    }

    [Fact]
    public void FlipClipHandsItsTemplateToThePlayableAndImagesAreLookedUpOnce()
    {
        var clip = ScriptableObject.CreateInstance<SpineSkeletonFlipClip>();
        clip.template.flipX = true;
        Playable playable = clip.CreatePlayable(new PlayableGraph(), null);
        SpineSkeletonFlipBehaviour behaviour = ((ScriptPlayable<SpineSkeletonFlipBehaviour>)playable).GetBehaviour();
        Assert.True(behaviour.flipX && !behaviour.flipY);
        // The behaviour receives the template's flip values but is a separate object.
        Assert.NotSame(clip.template, behaviour);

        Sprite archer = ImageLoader.LoadHeroIcon(10121);
        Assert.Equal("10121_archer", archer.name);
        Assert.Null(ImageLoader.LoadHeroIcon(10001));
        StandInDevice.Reset();
        // The same sprite comes back after a device reset, so the lookup is cached apart from the
        // device state.
        Assert.Same(archer, ImageLoader.LoadHeroIcon(10121));
    }

    /// <summary>
    /// Combines four bytes, most significant first. For example, 00 00 03 20 gives 800.
    /// </summary>
    private static int BigEndian(byte[] data, int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
}
