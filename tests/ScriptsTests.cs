/*
 * Exercises the game's small MonoBehaviour scripts, one per test: each builds its GameObjects by
 * hand, drives the engine with Host.Run or Host.Step, and asserts the resulting transforms,
 * meshes, colours, events or requests. Because the class inherits TestGame, each test starts with
 * a reset host and the game's statics restored. Components that need fields wired before they
 * start are added to an inactive object, set up, then activated.
 */
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScriptsTests : TestGame
{
    [Fact]
    public void DelayInvokeRunsTheActionOnceAfterTheDelay()
    {
        int runs = 0;
        // The delay is 0.5 s, so running 0.4 s stays short of it. The later 1 s run goes well past
        // the deadline yet still counts one call, which shows the action does not repeat.
        DelayInvoke.delayDo(() => runs++, 0.5f);
        Host.Run(0.4f);
        Assert.Equal(0, runs);
        Host.Run(1f);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void ProgressBarTweensAtItsSpeedOrSetsAtOnceWithColour()
    {
        GameObject bar = new GameObject("Bar", typeof(RectTransform));
        Image fill = new GameObject("Fill", typeof(RectTransform)).AddComponent<Image>();
        fill.transform.SetParent(bar.transform);
        fill.rectTransform.sizeDelta = new Vector2(300, 20);
        // The bar is deactivated before UIProgressBar is added, so imgFill can be wired before the
        // component starts.
        bar.SetActive(false);
        UIProgressBar progress = bar.AddComponent<UIProgressBar>();
        progress.imgFill = fill;
        bar.SetActive(true);
        // On activation the fill width is reset to zero, an empty bar.
        Assert.Equal(0, fill.rectTransform.sizeDelta.x);

        progress.MaxValue = 2;
        // Value 1 of MaxValue 2 targets half of the 300-wide fill, 150.
        progress.Value = 1;
        Host.Run(0.2f);
        // The width moves at 300 / maxDuration per second. After 0.2 s it should be near speed *
        // 0.2, within one fixed step either way, to allow for where the step boundaries fall.
        float speed = 300 / progress.maxDuration, step = speed * Time.fixedDeltaTime;
        Assert.InRange(fill.rectTransform.sizeDelta.x, speed * 0.2f - step, speed * 0.2f + step);
        Host.Run(0.3f);
        // After 0.5 s in all, the assertion expects the tween to have reached 150 and stopped
        // there, to three decimals.
        Assert.Equal(150, fill.rectTransform.sizeDelta.x, 3);

        Color before = fill.color;
        // setValueNoTween takes a fraction: 0.8 of 300 gives a width of 120 at once. Without the
        // second argument, the colour is left as it was.
        progress.setValueNoTween(0.8f);
        Assert.Equal(new Vector2(120, 20), fill.rectTransform.sizeDelta);
        Assert.Equal(before, fill.color);
        // With colouring on, 0.8 gives orange (1, 0.5, 0), 5 gives green and 0.2 gives red.
        progress.setValueNoTween(0.8f, true);
        Assert.Equal(new Color(1f, 0.5f, 0, 1), fill.color);
        progress.setValueNoTween(5, true);
        Assert.Equal(Color.green, fill.color);
        progress.setValueNoTween(0.2f, true);
        Assert.Equal(Color.red, fill.color);
    }

    [Fact]
    public void AutoRotateTurnsAndSkyDomeStaysUpright()
    {
        AutoRotate spin = new GameObject("Spin").AddComponent<AutoRotate>();
        spin.axis = AutoRotate.Axis.X;
        // At 90 degrees per second about X, one second of running gives a 90 degree turn.
        spin.angularSpeed = 90;
        Transform sky = new GameObject("Sky").transform;
        sky.SetParent(spin.transform);
        // The sky is a child of the spinning object, yet its world rotation stays identity, so it
        // undoes the parent's turn.
        sky.gameObject.AddComponent<SkyDome>();
        Host.Run(1f);

        Assert.True(Quaternion.Euler(90, 0, 0) == spin.transform.rotation);
        Assert.True(Quaternion.identity == sky.rotation);
    }

    [Fact]
    public void CombineMeshMergesTheChildMeshes()
    {
        GameObject root = new GameObject("Boss");
        root.SetActive(false);
        root.AddComponent<CombineMesh>();
        // GetComponent finds a MeshFilter right after CombineMesh is added, so adding CombineMesh
        // also adds one; it gets an empty mesh to fill.
        root.GetComponent<MeshFilter>().sharedMesh = new Mesh();
        for (int i = 1; i <= 2; i++)
        {
            GameObject part = new GameObject("Part" + i);
            part.transform.SetParent(root.transform);
            // Each part is one triangle, placed at x = 10 and x = 20.
            part.transform.position = new Vector3(10 * i, 0, 0);
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
        }
        root.SetActive(true);
        Host.Step();

        Mesh mesh = root.GetComponent<MeshFilter>().mesh;
        Assert.True(root.activeSelf);
        // After combining, both parts are turned off while the root stays active.
        Assert.False(root.transform.GetChild(0).gameObject.activeSelf || root.transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
        // Vertex 4 is the second part's Vector3.right (1,0,0), moved by its x = 20 position to
        // (21,0,0). So the vertices are baked at the parts' positions.
        Assert.Equal(new Vector3(21, 0, 0), mesh.vertices[4]);
    }

    [Fact]
    public void RenderTextureShadowShowsItsTextureEachFrame()
    {
        Material shared = new Material(Shader.Find("Standard"));
        GameObject go = new GameObject("Shadow");
        go.AddComponent<MeshRenderer>().sharedMaterial = shared;
        RenderTextureShadow shadow = go.AddComponent<RenderTextureShadow>();
        shadow.t = new RenderTexture(256, 256, 16);
        Host.Step();
        // The texture is swapped after the first frame, to check that it is applied every frame
        // and not only once.
        shadow.t = new RenderTexture(128, 128, 16);
        Host.Step();

        // The renderer's own material instance gets the latest texture, while the shared material
        // is left untouched.
        Assert.Same(shadow.t, go.GetComponent<Renderer>().material.mainTexture);
        Assert.Null(shared.mainTexture);
        // The GUI record holds a single draw: the texture in a 100 by 100 rect at the origin.
        Assert.Equal(new Rect(0, 0, 100, 100), GUI.drawn.Single().Key);
        Assert.Same(shadow.t, GUI.drawn.Single().Value);
    }

    [Fact]
    public void ButtonInputDeviceAndPressEvents()
    {
        GameObject go = new GameObject("Brake");
        XCarButtonInput button = go.AddComponent<XCarButtonInput>();
        XInputDevice device = go.AddComponent<XInputDevice>();
        List<string> heard = new List<string>();
        // Handlers receive the sender, whose name is the GameObject's name, Brake.
        button.OnPressDown += s => heard.Add("down " + s.name);
        button.OnPressUp += s => heard.Add("up " + s.name);
        Host.Step();
        button.FirePressDown();
        button.FirePressUp();

        // After one step, the device on the same object is linked to the button and is itself
        // disabled.
        Assert.Same(button, device.input);
        Assert.False(device.enabled);
        Assert.Equal(new[] { "down Brake", "up Brake" }, heard);
    }

    [Fact]
    public void TiltSteersOneSideCappedAndHasADeadZone()
    {
        XCarTiltInput tilt = new GameObject("Tilt").AddComponent<XCarTiltInput>();
        tilt.leftInput = new GameObject("Left").AddComponent<XCarButtonInput>();
        tilt.rightInput = new GameObject("Right").AddComponent<XCarButtonInput>();
        // The right button is capped at 0.7; the left one keeps its default cap.
        tilt.rightInput.maxValue = 0.7f;

        // x = -0.3 tilts left and gives 0.6, twice the tilt's size.
        Input.acceleration = new Vector3(-0.3f, 0, 0);
        Host.Step();
        Assert.Equal(0.6f, tilt.leftInput.inputValue, 5);
        // x = 0.5 would give 1.0 by the same factor but is capped at 0.7 on the right, and the
        // left drops back to zero.
        Input.acceleration = new Vector3(0.5f, 0, 0);
        Host.Step();
        Assert.Equal(0f, tilt.leftInput.inputValue);
        Assert.Equal(0.7f, tilt.rightInput.inputValue);
        // x = 0.04 is inside the dead zone, so the right input falls to zero.
        Input.acceleration = new Vector3(0.04f, 0, 0);
        Host.Step();
        Assert.Equal(0f, tilt.rightInput.inputValue);
    }

    /// <summary>
    /// Builds an XGameConfigs with one car whose prices all equal the argument. The object stays
    /// inactive until the fields are set, so startup sees them.
    /// </summary>
    static XGameConfigs Configs(float price)
    {
        GameObject go = new GameObject("Configs");
        go.SetActive(false);
        XGameConfigs configs = go.AddComponent<XGameConfigs>();
        configs.cars = new List<XGameConfigs.Car> { new XGameConfigs.Car {
            unlockPrice = new XGameConfigs.CarPrice { price = price }, fullUpgradePrice = new XGameConfigs.CarPrice { price = price },
            upgradePrices = new[] { new XGameConfigs.Price { acc = price, handle = price, nosSpeed = price, topSpeed = price } } } };
        go.SetActive(true);
        return configs;
    }

    [Fact]
    public void FirstConfigsSaltEveryPriceOnce()
    {
        // Two instances are created; only the first becomes the instance and alters its prices.
        XGameConfigs first = Configs(1000), second = Configs(1000);
        XGameConfigs.Car car = first.cars[0];

        Assert.Same(first, XGameConfigs.instance);
        // Each price is lowered by 928746 exactly once, here from 1000 to -927746.
        Assert.Equal(1000 - 928746, car.unlockPrice.price);
        Assert.Equal(1000 - 928746, car.fullUpgradePrice.price);
        XGameConfigs.Price up = car.upgradePrices[0];
        // Distinct shows that all four upgrade prices collapse to that one value.
        Assert.Equal(new[] { 1000f - 928746 }, new[] { up.acc, up.handle, up.nosSpeed, up.topSpeed }.Distinct());
        // The second instance keeps its raw 1000.
        Assert.Equal(1000, second.cars[0].unlockPrice.price);
        Assert.Equal("1 VS 1", XGameConfigs.GetMatchTypeName(XGameConfigs.MatchType.OneVsOne));
        // A value with no named case maps to an empty string.
        Assert.Equal("", XGameConfigs.GetMatchTypeName((XGameConfigs.MatchType)9));
    }

    [Fact]
    public void AdScriptAsksForATopSmartBanner()
    {
        new GameObject("Ads").AddComponent<AdScript>();
        Host.Step();

        // After one step, AdScript has requested exactly one banner: at the top, in smart size,
        // with SIMULATOR as a test device.
        BannerView banner = AdService.Requested.Single();
        Assert.Equal(AdPosition.Top, banner.Position);
        Assert.Same(AdSize.SmartBanner, banner.Size);
        Assert.Contains("SIMULATOR", banner.Request.TestDevices);
    }
}
