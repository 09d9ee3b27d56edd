/*
 * Exercises SlideMenu, CustomButton, UIElementDocker and ObjectToScreenSizeModifier in the built
 * scene, with freeplay already entered so the side submenu is live. Positions are in the UI
 * camera's world units, where the screen spans x from -960 to 960 and y from -540 to 540. In those
 * units the closed submenu sits at x -960 and the open one at -560. Some tests add their own
 * objects and call Engine.Frame once so the new components run before the asserts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameControllerTests;

/// <summary>
/// The UI scripts, in the example's scene.
/// </summary>
public class ScriptTests
{
	readonly GameObject subMenu;
	readonly SlideMenu menu;

	public ScriptTests()
	{
		Host.Build();
		Host.Wait(1);
		Host.Run("GameController.ButtonFreeplay");
		subMenu = Host.Find("subMenu");
		menu = subMenu.GetComponent<SlideMenu>();
	}

	[Fact]
	public void SlideMenuTapTogglesOnceTheSlideHasEndedAndTheCameraKeepsTheRest()
	{
		// The second tap comes while the first slide is still running and is ignored, so the menu
		// ends open.
		Host.Tap(subMenu);
		Host.Tap(subMenu);
		Host.Wait(1);
		Assert.True(menu.menuOpen);
		Assert.Equal(-560, subMenu.transform.position.x, 2);
		// The open menu covers 400 of the 1920 pixels, so the freeplay camera's viewport starts at
		// 400/1920 and spans the remaining 1520/1920.
		Assert.Equal(400f / 1920, Host.Find("freeplayCamera").GetComponent<Camera>().rect.x, 5);
		Assert.Equal(1520f / 1920, Host.Find("freeplayCamera").GetComponent<Camera>().rect.width, 5);
		Host.Run("tap subMenu");
		Assert.False(menu.menuOpen);
		Assert.Equal(-960, subMenu.transform.position.x, 2);
		Assert.Equal(new Rect(0, 0, 1, 1), Host.Find("freeplayCamera").GetComponent<Camera>().rect);

		GameObject topMenu = new GameObject("topMenu");
		topMenu.AddComponent<UIInteractivePanel>();
		SlideMenu top = topMenu.AddComponent<SlideMenu>();
		top.uiCamera = Host.Find("uiCamera").GetComponent<Camera>();
		top.viewportAdjustCameras = new[] { new GameObject("view").AddComponent<Camera>() };
		top.menuType = SlideMenu.MENU_TYPE.Top;
		top.slideDistance = 270;
		// The frame lets the new menu initialise before OpenMenu is called.
		Engine.Frame();
		top.OpenMenu();
		Host.Wait(2);
		// A top menu trims from the top: 270 of 1080 pixels is 0.25, leaving height 0.75 with y
		// still 0.
		Assert.Equal(0, top.viewportAdjustCameras[0].rect.y, 5);
		Assert.Equal(0.75f, top.viewportAdjustCameras[0].rect.height, 5);
	}

	[Fact]
	public void SlideMenuReleasedDragsSnapByTheShareMoved()
	{
		// 120 of the 400-unit slide is too small a share, so on release the menu snaps back
		// closed. 320 is enough to snap it open.
		Host.Drag(subMenu, 120, 0);
		Assert.Equal(-840, subMenu.transform.position.x, 2);
		Host.Wait(1);
		Assert.False(menu.menuOpen);
		Assert.Equal(-960, subMenu.transform.position.x, 2);
		Host.Drag(subMenu, 320, 0);
		Host.Wait(1);
		Assert.True(menu.menuOpen);
		Assert.Equal(-560, subMenu.transform.position.x, 2);

		// Moving the open menu 280 back by hand leaves only 120 of 400 open. Releasing the
		// multi-touch drag therefore snaps it closed.
		subMenu.transform.position += new Vector3(-280, 0);
		menu.EnableMultiTouchDragging();
		Engine.Frame();
		menu.DisableMultiTouchDragging();
		Host.Wait(1);
		Assert.False(menu.menuOpen);
		Assert.Equal(-960, subMenu.transform.position.x, 2);
	}

	[Fact]
	public void SlideMenuBounceComesInFromTheLeftAndSettlesClosed()
	{
		menu.AnimateBounce();
		// The bounce starts 800 past the closed position and has come 300 back after half a
		// second, checked to whole units.
		Assert.Equal(-960 - 800, subMenu.transform.position.x, 2);
		Host.Wait(0.5f);
		Assert.Equal(-960 - 800 + 300, subMenu.transform.position.x, 0);
		Host.Tap(subMenu);
		Host.Wait(1);
		Assert.False(menu.menuOpen);
		Assert.Equal(-960, subMenu.transform.position.x, 2);
	}

	[Fact]
	public void CustomButtonShowsSelectionAndIsNotClickableWhileSelected()
	{
		GameObject gameObject = Host.Find("popupButtons1");
		CustomButton button = gameObject.GetComponent<CustomButton>();
		button.ModifyButton(true);
		Assert.Equal(new Color(0, 0.5f, 1, 1), gameObject.GetComponent<Image>().color);
		Assert.Equal(new Color(1, 1, 1, 1), gameObject.GetComponent<TextMeshProUGUI>().color);
		Assert.True(Selected("popupButtons1"));
		button.ModifyButtonOnPress();
		Assert.False(Selected("popupButtons1"));
		button.ModifyButton(false);
		Assert.Equal(new Color(1, 1, 1, 1), gameObject.GetComponent<Image>().color);
		Assert.Equal(new Color(0, 0, 0, 1), gameObject.GetComponent<TextMeshProUGUI>().color);

		button.isSelected = true;
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		Assert.True(Selected("popupButtons1"));
		Assert.Equal(new Color(0, 0.5f, 1, 1), gameObject.GetComponent<Image>().color);
	}

	[Fact]
	public void DockerDocksToEdgesOrMiddleWithTheOffsetTruncated()
	{
		Assert.Equal(new Vector3(860, -440, 0), Host.Find("dockAnchor").transform.position);
		// Docks a new element at (5, 7, 3). An axis set to None keeps its coordinate, and z is
		// never changed.
		Vector3 Dock(UIElementDocker.DOCK_POSITION_H horizontal, UIElementDocker.DOCK_POSITION_V vertical, Vector2 offset)
		{
			GameObject element = new GameObject("element");
			element.transform.position = new Vector3(5, 7, 3);
			UIElementDocker docker = element.AddComponent<UIElementDocker>();
			docker.uiCamera = Host.Find("uiCamera").GetComponent<Camera>();
			docker.dockHorizontal = horizontal;
			docker.dockVertical = vertical;
			docker.elementPositionOffset = offset;
			Engine.Frame();
			return element.transform.position;
		}
		// Left and Top place the element at the -960 and 540 edges. Adding the offset gives -955.1
		// and 535.1, which truncate toward zero to -955 and 535. In the middle case, 0 - 3.7
		// truncates to -3.
		Assert.Equal(new Vector3(-955, 535, 3), Dock(UIElementDocker.DOCK_POSITION_H.Left, UIElementDocker.DOCK_POSITION_V.Top, new Vector2(4.9f, -4.9f)));
		Assert.Equal(new Vector3(-3, 7, 3), Dock(UIElementDocker.DOCK_POSITION_H.Middle, UIElementDocker.DOCK_POSITION_V.None, new Vector2(-3.7f, 0.9f)));
		Assert.Equal(new Vector3(5, 0, 3), Dock(UIElementDocker.DOCK_POSITION_H.None, UIElementDocker.DOCK_POSITION_V.Middle, Vector2.zero));
	}

	[Fact]
	public void ScreenSizeModifierFillsTheUICamerasView()
	{
		Assert.Equal(new Vector3(1920, 1080, 0.1f), Host.Find("background").transform.localScale);
		GameObject panel = new GameObject("panel");
		panel.AddComponent<RectTransform>();
		ObjectToScreenSizeModifier modifier = panel.AddComponent<ObjectToScreenSizeModifier>();
		modifier.uiCamera = new GameObject("camera").AddComponent<Camera>();
		modifier.objectToResize = ObjectToScreenSizeModifier.ObjectToResize.rectTransform;
		Engine.Frame();
		// A bare camera's orthographic size of 5 shows 10 units high and 10 × 1920/1080 ≈ 17.78
		// wide, asserted as 18.
		Assert.Equal(new Vector2(18, 10), panel.GetComponent<RectTransform>().sizeDelta);
	}
}
