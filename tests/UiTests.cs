/*
 * Drags the zoom bar from x 900 out to the screen's right edge and checks that the bar is held at
 * anchored x 145, the map camera's local position is 22 high and 24 out horizontally, and the zoom
 * value is near zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Screen controls driven through their event handlers, as the event system calls them.
public class UiTests
{
    [Fact]
    public void ZoomBarDragStopsAtTheBarEndAndOrbitsTheCamera()
    {
        FrameLoop.Reset();
        GameObject bar = new GameObject("barbtn");
        barZoom zoom = bar.AddComponent<barZoom>();
        zoom.mapCamera = new GameObject("mapCamera");
        zoom.mapCameraTarget = new GameObject("mapCameraTarget");

        zoom.OnBeginDrag(new PointerEventData(null) { position = new Vector2(900, 40) });
        // Screen.width lies past the bar's end, so where the bar stops is set by its limit, not by
        // the pointer.
        zoom.OnDrag(new PointerEventData(null) { position = new Vector2(Screen.width, 40) });

        Assert.Equal(new Vector2(145, -5), bar.GetComponent<RectTransform>().anchoredPosition);
        Vector3 cam = zoom.mapCamera.transform.localPosition;
        Assert.Equal(22f, cam.y, 3);
        Assert.Equal(24f, new Vector2(cam.x, cam.z).magnitude, 3);
        Assert.True(zoom.getDataFromPosition() < 0.01f);
    }
}
