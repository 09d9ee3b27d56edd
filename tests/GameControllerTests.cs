/*
 * Drives GameController through Host.Run command strings and checks the scene by object name:
 * which objects are shown, which buttons are selected, and where the freeplay camera and its orbit
 * target end up. The constructor gives each test a freshly built scene. Tests run one at a time
 * because Host, Input and Application hold static state that a parallel test would overwrite.
 * Camera checks wait a second after a command so eased motion can settle, then compare within a
 * tolerance.
 */
using Bloc.ARFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What GameController does in the example's scene, driven by the lines the example reads.
/// </summary>
public class GameControllerTests
{
	public GameControllerTests()
	{
		// Rebuilding here keeps state from an earlier test out of this one. The wait lets the
		// scene finish its first frames before a test acts.
		Host.Build();
		Host.Wait(1);
	}

	/// <summary>
	/// activeSelf is the object's own flag, so a child that is switched on counts as shown even
	/// while its parent is hidden.
	/// </summary>
	internal static bool Shown(string name) => Host.Find(name).activeSelf;
	/// <summary>
	/// A selected CustomButton turns off its own interactable flag, so "not interactable" stands
	/// for "selected".
	/// </summary>
	internal static bool Selected(string name) => !Host.Find(name).GetComponent<Button>().interactable;
	/// <summary>
	/// 0.05 allows for easing that has not quite reached its end after the wait.
	/// </summary>
	internal static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.05f, $"expected {expected}, got {actual}");
	static Transform Camera => Host.Find("freeplayCamera").transform;
	static Transform Target => Host.Find("orbitCameraTarget").transform;

	[Fact]
	public void StartUpShowsTheMainMenuWithARDimmedAndTheFirstPopupSelected()
	{
		Assert.True(Shown("mainMenu") && Shown("popupContents0") && Shown("popup1SubPopups0"));
		Assert.True(Selected("popupButtons0") && Selected("overviewButton") && Selected("allARButtons1"));
		// 0.15 alpha is the dimmed look of the AR buttons at start-up.
		Assert.Equal(0.15f, Host.Find("arBtnImages0").GetComponent<Image>().color.a);
		Assert.Equal(0.15f, Host.Find("arBtnText1").GetComponent<Text>().color.a);
		Assert.False(Shown("weblinks0") || Shown("popupContents1") || Shown("popup1SubPopups1") || Shown("dockButtons1"));
	}

	[Fact]
	public void ScreenButtonsSwitchBetweenMainMenuTutorialAndFreeplay()
	{
		Host.Run("GameController.ButtonTutorial");
		Assert.True(Shown("tutorialPC") && Shown("closeTutorialButton"));
		Assert.False(Shown("tutorialMobile") || Shown("mainMenu") || Shown("tutorialButton"));
		Host.Run("GameController.ButtonFreeplay");
		Assert.True(Shown("sideMenu") && Shown("subMenu") && Shown("controlsTutorialPC") && Shown("freePlayButtonActive"));
		Assert.False(Shown("commonUI") || Shown("tutorialPC") || Shown("controlsTutorialMobile"));
		Host.Run("GameController.ButtonMainMenu");
		Assert.True(Shown("mainMenu") && Shown("commonUI"));
		Assert.False(Shown("sideMenu"));
	}

	[Fact]
	public void ToggleLabelsHidesAndShowsTheLabels()
	{
		Host.Run("GameController.ToggleLabels");
		Assert.False(Shown("labels") || Shown("labelButtonOff"));
		Assert.True(Shown("labelButtonOn"));
		Host.Run("GameController.ToggleLabels");
		Assert.True(Shown("labels") && Shown("labelButtonOff"));
	}

	[Fact]
	public void PopupsChangePageAndCloseBackToFreeplay()
	{
		Host.Run("GameController.ButtonFreeplay");
		Host.Run("GameController.ButtonOpenPopups");
		Assert.True(Shown("popups"));
		Assert.False(Shown("sideMenu"));
		Host.Run("GameController.ButtonSubPopup 1");
		Host.Run("GameController.ChangePopup 3");
		// ChangePopup resets the sub-popup to the first one (overview), even though sub-popup 1
		// was chosen on the previous page.
		Assert.True(Shown("popupContents3") && Shown("popup4SubPopups0") && Selected("popupButtons3") && Selected("overviewButton"));
		Assert.False(Shown("popupContents0") || Shown("popup4SubPopups1") || Selected("popupButtons0") || Selected("benefitsButton"));
		Host.Run("GameController.ButtonSubPopup 2");
		Assert.True(Shown("popup4SubPopups2") && Selected("experienceButton"));
		Assert.False(Shown("popup4SubPopups0") || Selected("overviewButton"));
		Host.Run("GameController.ButtonClosePopups");
		Assert.False(Shown("popups"));
		Assert.True(Shown("sideMenu") && Shown("freePlayButtonActive"));
	}

	[Fact]
	public void WebLinksOpenTheirURLs()
	{
		Host.Run("GameController.OpenURL");
		Assert.EndsWith(".pdf", Application.openedURL);
		Host.Run("GameController.OpenWebPage http://example.org/sensors");
		Assert.Equal("http://example.org/sensors", Application.openedURL);
	}

	[Fact]
	public void DraggingOrbitsInsideTheRangeAndResetCameraEasesBack()
	{
		Host.Run("GameController.ButtonFreeplay");
		Vector3 start = Camera.position;
		// The drag goes far past the range on purpose, so the camera must stop at the range's
		// limits.
		Host.Run("drag 1000 -1000");
		Host.Wait(1);
		// Freeplay's range stops the turn at 180 degrees round and 80 up, 10 out.
		Near(Quaternion.Euler(80, 180, 0) * new Vector3(0, 0, -10), Camera.position);
		// The dock buttons appear once the camera has left its start and hide again after the
		// reset.
		Assert.True(Shown("dockButtons0"));
		Host.Run("GameController.ResetCamera");
		Host.Wait(1);
		Near(start, Camera.position);
		Assert.False(Shown("dockButtons0"));
	}

	[Fact]
	public void ZoomStaysInsideTheViewpointsRange()
	{
		Host.Run("GameController.ButtonFreeplay");
		Host.Run("GameController.SetViewport 1");
		Host.Run("scroll -100");
		Host.Wait(1);
		// Scrolling out stops at the viewpoint's far limit of 4 units from the target. Scrolling
		// in stops at the near limit of 1.
		Assert.Equal(4, Vector3.Distance(Camera.position, Target.position), 2);
		Host.Run("scroll 100");
		Host.Wait(1);
		Assert.Equal(1, Vector3.Distance(Camera.position, Target.position), 2);
	}

	[Fact]
	public void RightDragPansOnlyWhereTheViewpointAllows()
	{
		Host.Run("GameController.ButtonFreeplay");
		Vector3 before = Camera.position;
		// The default freeplay view does not pan, so the camera stays put and no dock button
		// appears. Viewport 0 does allow panning.
		Host.Run("pan 200 0");
		Near(before, Camera.position);
		Assert.False(Shown("dockButtons0"));
		Host.Run("GameController.SetViewport 0");
		Host.Wait(1);
		before = Camera.position;
		Host.Run("pan 200 0");
		Assert.True(Vector3.Distance(before, Camera.position) > 0.5f);
		Assert.True(Shown("dockButtons0"));
	}

	[Fact]
	public void SetViewportSelectsItsPointButtonAndDockUntilFreeplay()
	{
		Host.Run("GameController.ButtonFreeplay");
		Host.Run("GameController.SetViewport 2");
		Assert.True(Selected("subMenuButtons2") && Shown("dockButtons1") && Shown("viewportsStillActiveSubMenuClosed"));
		// (0, 0.5, 1, 1) is the colour a selected button takes.
		Assert.Equal(new Color(0, 0.5f, 1, 1), Host.Find("subMenuButtons2").GetComponent<Image>().color);
		Assert.False(Selected("subMenuButtons0") || Selected("subMenuButtons5") || Shown("viewportsButton"));
		// Choosing a viewpoint moves the orbit target onto that viewpoint's object. Viewport 5
		// later puts the target back at the origin.
		Near(Host.Find("airGapViewPoint").transform.position, Target.position);

		Host.Run("drag 100 0");
		// With both dock buttons shown, dockButtons0 sits at the anchor and dockButtons1 stacks
		// 200 above it.
		Assert.Equal(Vector3.zero, Host.Find("dockButtons0").transform.localPosition);
		Assert.Equal(new Vector3(0, 200, 0), Host.Find("dockButtons1").transform.localPosition);

		Host.Run("GameController.OpenCloseSubMenu true");
		Assert.True(Shown("viewportsStillActiveSubMenuOpen") && Host.Find("subMenu").GetComponent<SlideMenu>().menuOpen);
		Host.Run("GameController.CloseSubMenuButRetainViewPorts");
		Assert.True(Shown("viewportsStillActiveSubMenuClosed") && Shown("dockButtons1"));
		Assert.False(Shown("viewportsStillActiveSubMenuOpen") || Host.Find("subMenu").GetComponent<SlideMenu>().menuOpen);

		// Viewport 5 ends the retained-viewpoint state: the dock button and the "still active"
		// marker hide, and the viewports button returns.
		Host.Run("GameController.SetViewport 5");
		Assert.True(Selected("subMenuButtons5") && Shown("viewportsButton"));
		Assert.False(Shown("dockButtons1") || Shown("viewportsStillActiveSubMenuClosed"));
		Near(Vector3.zero, Target.position);
	}

	[Fact]
	public void ARModeEntersPlacesAndLeaves()
	{
		Host.Run("GameController.ButtonAR");
		ARController ar = Host.Find("arController").GetComponent<ARController>();
		Assert.True(ar.IsAR && Shown("arCamera") && Shown("cylinderTarget") && Shown("tableTarget") && Shown("tutorialTarget") && Shown("arButtonActive"));
		Assert.False(Shown("freeplayCamera") || Host.Find("viewportsButton").GetComponent<Button>().enabled);
		// In AR the viewports button is disabled and faded to 0.2 alpha.
		Assert.Equal(0.2f, Host.Find("viewportsButton").GetComponent<Image>().color.a);

		Host.Run("GameController.ToggleARPlacementMode true");
		Assert.True(Host.Find("arModelController").GetComponent<ARModelController>().PlacementMode && Shown("lockPlacementButton"));
		Assert.False(Shown("unlockPlacementButton"));
		Host.Run("GameController.ToggleARMenu false");
		Assert.False(Shown("arMenu"));

		// Closing the popups from AR returns to AR, not to freeplay.
		Host.Run("GameController.ButtonOpenPopups");
		Host.Run("GameController.ButtonClosePopups");
		Assert.True(Shown("arButtonActive") && Shown("arCamera"));

		Host.Run("GameController.ButtonFreeplay");
		Assert.False(ar.IsAR || Shown("arController") || Shown("tableTarget"));
		Assert.True(Shown("freeplayCamera") && Host.Find("viewportsButton").GetComponent<Button>().enabled);
	}

	[Fact]
	public void OnIPhoneTheCameraPermissionIsAskedOnce()
	{
		Application.platform = RuntimePlatform.IPhonePlayer;
		// The permission dialog answers on the next frame with webCamAnswer, which is false here.
		// AR is refused and freeplay stays active.
		Host.Run("GameController.ButtonAR");
		Assert.True(Shown("freePlayButtonActive"));
		Assert.False(Shown("arCamera"));
		// Once asked and refused, a second press opens the app settings page instead of asking
		// again.
		Host.Run("GameController.ButtonAR");
		Assert.Equal("app-settings:", Application.openedURL);
		Assert.False(Shown("arCamera"));

		Host.Build();
		Host.Wait(1);
		// The platform and the answer are set after the rebuild, so this request is granted and AR
		// opens.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Application.webCamAnswer = true;
		Host.Run("GameController.ButtonAR");
		Assert.True(Shown("arCamera") && Shown("arButtonActive"));
	}

	[Fact]
	public void FindingTurningAndLosingTheTableTarget()
	{
		Host.Run("GameController.ButtonAR");
		Host.Run("GameController.TargetWasFound tableTarget");
		Assert.False(Shown("cylinderTarget") || Shown("tutorialTarget"));
		Host.Run("drag 200 0");
		// Dragging turns the model. A turn in the negative direction reads as a y angle wrapped
		// into the 180–350 range.
		Assert.InRange(Host.Find("model").transform.eulerAngles.y, 180, 350);
		Assert.True(Shown("dockButtons0"));
		Host.Run("GameController.TargetWasLost tableTarget");
		// A lost target parks the model 1000 units back along z and clears its rotation.
		Assert.Equal(new Vector3(0, 0, -1000), Host.Find("model").transform.localPosition);
		Near(Vector3.zero, Host.Find("model").transform.eulerAngles);
		Assert.True(Shown("tutorialTarget"));
		Host.Run("GameController.ResetCamera");
		Assert.False(Shown("dockButtons0"));
	}
}
