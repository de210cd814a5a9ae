using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// Thumbnails and screenshots as PNG files, and the camera math the editors rest on.
public class RenderingTests
{


    // The avatar editor captures its camera into a texture, clears the backdrop colour, saves a 256x256 PNG and keys the card to it.
    [Fact]
    public void AvatarThumbnailIsSavedAsA256PngWithAClearBackdropAndTheCardKeyedToIt()
    {
        TestWorld.Fresh("renderingtest");
        gameController GC = TestWorld.GameControllerWithSounds();
        main mainController = new GameObject("main").AddComponent<main>();
        mainController.GC = GC;

        GameObject canvas = new GameObject("canvas");
        Child(canvas, "winParts");
        GameObject panel = Child(canvas, "editAvatar");
        panel.SetActive(false);
        Child(panel, "bottompanel/bar/barbtn");
        Child(panel, "share/base/thumb").AddComponent<RawImage>();
        editAvatarController controller = panel.AddComponent<editAvatarController>();
        controller.mainController = mainController;
        controller.flash = Child(panel, "flash");
        controller.flash.AddComponent<CanvasGroup>();
        controller.mapCamera = new GameObject("mapCamera").AddComponent<Camera>();
        controller.capCamera = new GameObject("capCamera").AddComponent<Camera>();
        controller.capCamera.targetTexture = new RenderTexture(512, 384, 24);
        controller.capCamera.backgroundColor = TextureHelper.WindBlue;
        controller.newFile("knight", "", AvatarType.BODY, false);
        Assert.True(controller.card.save(true));
        panel.SetActive(true);

        controller.clickCapture();
        FrameLoop.Step();
        controller.clickThumb();

        string file = GM.getPath() + controller.card.getName() + "/thumb.png";
        Assert.Equal(controller.makeThumbKey(File.ReadAllBytes(file)), controller.card.thumbKey);
        Texture2D thumb = controller.card.GetThumb();
        Assert.Equal(256, thumb.width);
        Assert.Equal(256, thumb.height);
        Assert.All(thumb.GetPixels(), c => Assert.Equal(0f, c.a));
    }

    // The orbit camera sits defaultDistance from its target and looks straight at it; a trace that hits nothing gives no collider.
    [Fact]
    public void AvatarEditCameraKeepsItsTargetInTheMiddleOfTheScreen()
    {
        TestWorld.Fresh("renderingtest");
        GameObject root = new GameObject("rotator");
        root.SetActive(false);
        EditAvatarCameraRotator rotator = root.AddComponent<EditAvatarCameraRotator>();
        rotator.mapCameraTarget = new GameObject("target");
        rotator.mapCameraTarget.transform.position = new Vector3(0, 8, 0);
        rotator.mapCamera = new GameObject("camera").AddComponent<Camera>();
        Set(rotator, "CameraHelper", new GameObject("helper"));
        Set(rotator, "defaultCameraPos", new Vector3(0, 20, -30));
        Set(rotator, "defaultDistance", 40f);
        root.SetActive(true);
        FrameLoop.Step();

        Vector3 onScreen = rotator.mapCamera.WorldToScreenPoint(rotator.mapCameraTarget.transform.position);
        Assert.Equal(960f, onScreen.x, 2);
        Assert.Equal(540f, onScreen.y, 2);
        Assert.Equal(40f, onScreen.z, 2);
        Assert.True(rotator.LineTrace(new Vector3(960, 540, 0)).collider == null);
    }

    // The play camera as gameController's dungeon start sets it (camera.initialize): at the view's height from the first start.
    [Fact]
    public void ThePlayCameraStandsAtTheViewsHeightFromTheFirstDungeon()
    {
        TestWorld.Fresh("renderingtest");
        gameController GC = TestWorld.GameControllerWithSounds();
        GC.enabled = false;
        GC.gameObject.SetActive(true);
        new GameObject("playerController");
        new GameObject("cameraTarget").AddComponent<cameraTarget>();
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        camera view = go.AddComponent<camera>();
        FrameLoop.Step();
        GM.viewRotMode = false;

        view.initialize();

        Assert.Equal(42f, view.transform.localPosition.y);
    }
}
