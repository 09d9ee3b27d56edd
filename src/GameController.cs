/*
 * Runs a Unity scene that shows one model in five modes: main menu, tutorial, information popups,
 * a freeplay orbit view and AR. Each mode is chosen by toggling GameObjects from a single
 * currentMode value. Button handlers set currentMode and related state, such as wasArModeOn, the
 * popup and sub-popup, or the viewport, and then call ManageModes. ManageModes sets panel
 * visibility and ends in ManageSideMenuButtons, so the side menu always matches. A chosen viewport
 * copies a CameraPoint's limits into the orbit camera controller, and Update eases the orbit
 * target toward that point each frame. In AR, tracking callbacks set targetFoundImage, which gates
 * drag rotation of the model and the reset button held in dockButtons[0].
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bloc.ARFramework;
using UnityEngine.Windows;
using Application = UnityEngine.Application;

public class GameController : MonoBehaviour
{
    [Header("Cameras")]
    public Camera uiCamera;
    /// <summary>
    /// Must carry both an OrbitCameraController and a Camera. ManageARMode disables it while in AR.
    /// </summary>
    public GameObject freeplayCamera;
    public GameObject arCamera;
    /// <summary>
    /// Moved every frame by Update toward the position of the selected CameraPoint.
    /// </summary>
    public GameObject orbitCameraTarget;

    [Header("Image Targets")]
    public GameObject imageTargets;
    /// <summary>
    /// Both targets are active only in AR mode. Start caches their names, and TargetWasFound and
    /// TargetWasLost compare incoming names against them.
    /// </summary>
    public GameObject cylinderTarget;
    public GameObject tableTarget;

    [Header("AR Mode Components")]
    public ARController arController;
    public ARModelController arModelController;
    /// <summary>
    /// Hint object shown in AR only while no image target is being tracked.
    /// </summary>
    public GameObject tutorialTarget;

    [Header("Screen UI Components")]
    public GameObject commonUI;
    public GameObject commonUIinFront;

    public GameObject mainMenu;
    public GameObject tutorialMobile;
    public GameObject tutorialPC;
    public GameObject controlsTutorialMobile;
    public GameObject controlsTutorialPC;
    public GameObject popups;

    [Header("Side Menu UI")]
    public GameObject sideMenu;
    public GameObject subMenu;

    public GameObject arButton;
    public GameObject arButtonActive;
    public GameObject freePlayButton;
    public GameObject freePlayButtonActive;

    public GameObject popupButton;
    public GameObject popupButtonActive;

    public GameObject labelButtonOn;
    public GameObject labelButtonOff;

    public GameObject viewportsButton;
    public GameObject viewportsActive;
    /// <summary>
    /// Outside AR, one of these two indicators shows when a viewport other than freeplay is chosen:
    /// the first while the sub menu is open, the second while it is closed.
    /// </summary>
    public GameObject viewportsStillActiveSubMenuOpen;
    public GameObject viewportsStillActiveSubMenuClosed;

    /// <summary>
    /// Index 0 is the reset button and index 1 is shown while a non-freeplay viewport is selected.
    /// Each frame, ManageDockButtons stacks whichever of them are active.
    /// </summary>
    public GameObject[] dockButtons;

    [Header("AR Menu UI"), SerializeField]
    private GameObject arMenu;
    [SerializeField]
    private GameObject lockPlacementButton;
    [SerializeField]
    private GameObject unlockPlacementButton;

    [Header("Viewport Label Event Camera")]
    public Canvas labelCanvas;

    [Header("Viewports Sub Menu")]
    public CustomButton[] subMenuButtons;

    [Header("Tutorial Buttons")]
    public GameObject tutorialButton;
    public GameObject closeTutorialButton;

    [Header("Popups")]
    public CustomButton[] popupButtons;
    public GameObject[] popupContents;

    [Header("Subpopups")]
    public CustomButton overviewButton;
    public CustomButton benefitsButton;
    public CustomButton experienceButton;

    /// <summary>
    /// Each popupNSubPopups array needs at least three entries, ordered as the subPopup enum,
    /// because ManagePopupContent indexes 0 to 2 on all eight arrays.
    /// </summary>
    public GameObject[] popup1SubPopups; // [Overview, Benefits, Experience]
    public GameObject[] popup2SubPopups;
    public GameObject[] popup3SubPopups;
    public GameObject[] popup4SubPopups;
    public GameObject[] popup5SubPopups;
    public GameObject[] popup6SubPopups;
    public GameObject[] popup7SubPopups;
    public GameObject[] popup8SubPopups;

    [Header("Models")]
    public GameObject model;
    public GameObject labels;

    [Header("Viewport Points")]
    public GameObject accelerometerViewPoint;
    public GameObject velocityViewPoint;
    public GameObject partialDischargeViewPoint;
    public GameObject airGapViewPoint;
    public GameObject proximityViewPoint;
    public GameObject freeplayViewPoint;

    [Header("Windows Build Toggles"), SerializeField]
    List<Button> allARButtons;
    [SerializeField]
    List<Image> arBtnImages;
    [SerializeField]
    List<Text> arBtnText;
    [SerializeField]
    List<GameObject> weblinks;
    
    [Header("DEBUG ONLY"), SerializeField]
    private bool isMobileBuild = true;
    
    /// <summary>
    /// currentMode starts at the first value, mainMenuMode, so the ManageModes call in Start shows
    /// the main menu.
    /// </summary>
    enum mode {mainMenuMode, tutorialMode, popupMode, freeplayMode, arMode};
    enum popupMode {p1, p2, p3, p4, p5, p6, p7, p8};
    enum subPopup {overview, benefits, experience};
    enum viewPortTargets {proximity, accelerometer, airGap, partialDischarge, velocity, freeplay};

    viewPortTargets currentViewPortTarget = viewPortTargets.freeplay;
    
    mode currentMode;
    popupMode currentPopupMode;
    subPopup currentSubPopup;

    /// <summary>
    /// Starts true, matching labels assumed visible; ToggleLabels flips it and the label object
    /// together.
    /// </summary>
    bool areLabelsOn = true;

    OrbitCameraController freeplayCameraController;

    /// <summary>
    /// Accumulated yaw of the AR model in degrees. The resets zero it, and any nonzero value makes
    /// ResetButtonUpdate show the reset button in AR.
    /// </summary>
    float xDeg = 0.0f;

    string imageTargetCylinderName;
    string imageTargetTableName;

    /// <summary>
    /// True while an AR image target is tracked. It gates drag rotation, the AR reset button and
    /// the tutorial hint.
    /// </summary>
    bool targetFoundImage;
    bool arePopupsOn;
    bool isSubMenuOpen;
    bool isViewPortSelected;
    /// <summary>
    /// SetViewport leaves this and isViewPortSelected equal: true for every target except freeplay.
    /// Start reads the other one for dockButtons[1], and ManageSideMenuButtons reads this one.
    /// </summary>
    bool viewPortSelected = false;
    /// <summary>
    /// Tells ButtonClosePopups whether to return to AR or to freeplay.
    /// </summary>
    bool wasArModeOn;
    bool resetButtonShouldBeOn;

    Quaternion currentRotation;
    Quaternion desiredRotation;
    Quaternion rotation;

    /// <summary>
    /// Set back to 1 by every reset. In AR, a value other than 1 turns the reset button on.
    /// </summary>
    float desiredScale = 1.0f;
    /// <summary>
    /// Per-press state for AR dragging. interactionEnabled turns false when the first frame of a
    /// press hits a collider, firstPress marks that first frame, and dragStartPosition is where the
    /// press began.
    /// </summary>
    bool interactionEnabled = true;
    bool firstPress = true;
    Vector3 dragStartPosition;

    /// <summary>
    /// Measured in screen pixels and compared strictly. A 10 px move from the start enables
    /// dragging; exactly 8 px does not.
    /// </summary>
    float rotateThreshold = 8f; // Threshold where the drag can turn the model or not. Basically a dead zone.
    bool dragEnabled = false;
    /// <summary>
    /// PlayerPrefs key whose presence records that the iOS camera prompt was already shown.
    /// </summary>
    string camPermissionPref = "camPermissionPref";

    bool resettingScale;

    /// <summary>
    /// CameraPoint of the current viewport. Update reads it every frame, so it must be set before
    /// the first Update; the SetViewport call in Start does this.
    /// </summary>
    CameraPoint selectedPoint;

    private void Awake()
    {
        // Runs before Start, so Initialize and ManageModes both see the desktop layout.
        isMobileBuild = false;
    }

    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;
        // Initialize runs first because it reads isMobileBuild. Target names are cached before any
        // tracking callback can compare against them, and SetViewport assigns selectedPoint before
        // Update first reads it.
        Initialize();
        imageTargetTableName = tableTarget.name;
        imageTargetCylinderName = cylinderTarget.name;
        ManageModes();
        ManageSubPopupButtons();
        ManagePopupContent();
        // isViewPortSelected is still false here, so the viewport dock button starts hidden.
        dockButtons[1].SetActive(isViewPortSelected);

        // The parent of the image targets has to be active, or the AR mode cannot activate the
        // child targets that ManageModes toggles.
        if (!imageTargets.activeSelf) { imageTargets.SetActive(true); }

        freeplayCameraController = freeplayCamera.GetComponent<OrbitCameraController>();

        SetViewport(viewPortTargets.freeplay);
        InitalisePopupsOnStart();
        
    }

    void Initialize()
    {
        // Opacity for disabled AR controls on non-mobile builds. Each image and text keeps its
        // RGB, and only alpha drops to 15%.
        float alpha = 0.15f;
        
        foreach(Button b in allARButtons)
        {
            b.interactable = isMobileBuild; // if not mobile,  disable it
        }
        
        foreach(Image img in arBtnImages)
        {
            // Color is a struct, so it is copied, its alpha changed, and the copy assigned back.
            Color col = img.color;
            col.a = isMobileBuild ? 1 : alpha;
            img.color = col;
        }
        
        foreach(Text t in arBtnText)
        {
            Color col = t.color;
            col.a = isMobileBuild ? 1 : alpha;
            t.color = col;
        }
        
        foreach(GameObject weblink in weblinks)
        {
            weblink.SetActive(isMobileBuild); // if not mobile disable it
        }
    }
    
    public void OpenURL()
    {
        Application.OpenURL("http://www.vendor-site.example/downloads/target-hydro.pdf");
    }
    
    /// <summary>
    /// Highlights the sub menu button whose index equals view and unhighlights the rest, then casts
    /// the index to viewPortTargets. For example, view 5 becomes freeplay. A value past the enum
    /// falls to the default case in the switch, and selectedPoint keeps its previous point.
    /// </summary>
    public void SetViewport(int view)
    {
        for (int i = 0; i < subMenuButtons.Length; i++)
        {
            if(i == view)
            {
                subMenuButtons[view].ModifyButton(true,true);
            }
            else
            {
                subMenuButtons[i].ModifyButton(false, true);
            }
        }
        SetViewport((viewPortTargets)view);
    }

    void SetViewport(viewPortTargets view)
    {
        isViewPortSelected = true;
        currentViewPortTarget = view;

        // True for every target except freeplay. ManageSideMenuButtons uses it to show
        // dockButtons[1].
        viewPortSelected = currentViewPortTarget != viewPortTargets.freeplay;

        print("Is a view port selected ? " + viewPortSelected.ToString());
        
        // The camera snaps to its reset pose before the new limits are applied, so no smooth move
        // starts from the old viewport's settings.
        ResetCameraInstant();

        switch (currentViewPortTarget)
        {
            case viewPortTargets.accelerometer:
                selectedPoint = accelerometerViewPoint.GetComponent<CameraPoint>();
                break;
            case viewPortTargets.velocity:
                selectedPoint = velocityViewPoint.GetComponent<CameraPoint>();
                break;
            case viewPortTargets.partialDischarge:
                selectedPoint = partialDischargeViewPoint.GetComponent<CameraPoint>();
                break;
            case viewPortTargets.airGap:
                selectedPoint = airGapViewPoint.GetComponent<CameraPoint>();
                break;
            case viewPortTargets.proximity:
                selectedPoint = proximityViewPoint.GetComponent<CameraPoint>();
                break;
            // Choosing freeplay clears the selection flag, closes the sub menu and starts a smooth
            // camera reset.
            case viewPortTargets.freeplay:
                selectedPoint = freeplayViewPoint.GetComponent<CameraPoint>();
                isViewPortSelected = false;
                OpenCloseSubMenu(false);
                ResetCamera();
                break;
            default:
                Debug.LogWarning("Viewport camera point not set or doesn't exist");
                break;
        }

        // Looked up here if still unset, since this path needs the controller.
        if (!freeplayCameraController)
        {
            freeplayCameraController = freeplayCamera.GetComponent<OrbitCameraController>();
        }

        if (!selectedPoint)
        {
            Debug.Log("Selected Point not found!!!");
        }

        // Copies the point's rotation, zoom and pan settings into the orbit controller. Reset then
        // moves the camera to the new start angles and distance.
        freeplayCameraController.SetRotationSettings(selectedPoint.rotationRangeMin, selectedPoint.rotationRangeMax, selectedPoint.rotationStartAngles, selectedPoint.rotationSpeedMaxDist, selectedPoint.rotationSpeedMinDist, selectedPoint.rotationSpeedYAxisScaler);
        freeplayCameraController.SetZoomSettings(selectedPoint.zoomDistanceMin, selectedPoint.zoomDistanceMax, selectedPoint.zoomStartDistance, selectedPoint.zoomSpeedMinDist, selectedPoint.zoomSpeedMaxDist);
        freeplayCameraController.panEnabled = selectedPoint.panEnabled;
        freeplayCameraController.Reset();

        ManageSideMenuButtons();
    }

    void ManageModes()
    {
        if (currentMode == mode.arMode)
        {
            // Event camera for the label canvas. In AR it is the Camera found under the AR rig;
            // otherwise it is the freeplay camera, so label input follows the view being rendered.
            labelCanvas.worldCamera = arCamera.GetComponentInChildren<Camera>();
        }
        else
        {
            labelCanvas.worldCamera = freeplayCamera.GetComponent<Camera>();
        }

        // Every panel's state here depends only on currentMode and isMobileBuild, so calling
        // ManageModes repeatedly gives the same result.
        commonUI.SetActive(currentMode == mode.mainMenuMode || currentMode == mode.tutorialMode);
        commonUIinFront.SetActive(currentMode == mode.mainMenuMode || currentMode == mode.tutorialMode);
        mainMenu.SetActive(currentMode == mode.mainMenuMode);
        tutorialMobile.SetActive(isMobileBuild && currentMode == mode.tutorialMode);
        tutorialPC.SetActive(!isMobileBuild && currentMode == mode.tutorialMode);
        popups.SetActive(currentMode == mode.popupMode);
        sideMenu.SetActive(currentMode == mode.freeplayMode || currentMode == mode.arMode);
        controlsTutorialMobile.SetActive(isMobileBuild && currentMode == mode.freeplayMode);
        controlsTutorialPC.SetActive(!isMobileBuild && currentMode == mode.freeplayMode);
        subMenu.SetActive(currentMode == mode.freeplayMode || currentMode == mode.arMode);

        // The image targets are active only in AR.
        cylinderTarget.SetActive(currentMode == mode.arMode);
        tableTarget.SetActive(currentMode == mode.arMode);

        tutorialButton.SetActive(currentMode != mode.tutorialMode);
        closeTutorialButton.SetActive(currentMode == mode.tutorialMode);

        ManageSideMenuButtons();
    }

    void ManageSideMenuButtons()
    {
        // Each pair of normal and highlighted buttons is mutually exclusive for the same flag.
        arButton.SetActive(currentMode != mode.arMode);
        arButtonActive.SetActive(currentMode == mode.arMode);
        freePlayButton.SetActive(currentMode != mode.freeplayMode);
        freePlayButtonActive.SetActive(currentMode == mode.freeplayMode);

        labelButtonOn.SetActive(!areLabelsOn);
        labelButtonOff.SetActive(areLabelsOn);

        viewportsButton.SetActive(!isSubMenuOpen && currentViewPortTarget == viewPortTargets.freeplay);
        viewportsActive.SetActive(isSubMenuOpen && currentViewPortTarget == viewPortTargets.freeplay);

        // In AR, the AR menu shows when no model controller is assigned or once the model has been
        // placed.
        arMenu.SetActive(currentMode == mode.arMode && (!arModelController || arModelController.ModelPlaced));


        // The viewport indicators are computed only outside AR; the AR branch below hides both of
        // them.
        if (currentMode != mode.arMode)
        {
            viewportsStillActiveSubMenuOpen.SetActive(isSubMenuOpen && !(currentViewPortTarget == viewPortTargets.freeplay));
            viewportsStillActiveSubMenuClosed.SetActive(!isSubMenuOpen && !(currentViewPortTarget == viewPortTargets.freeplay));
        }

        dockButtons[1].SetActive(viewPortSelected);


        
        // In AR the viewports button stays visible but cannot be clicked, and it is faded to 20%
        // alpha.
        if (currentMode == mode.arMode)
        {
            viewportsStillActiveSubMenuOpen.SetActive(false);
            viewportsStillActiveSubMenuClosed.SetActive(false);
            viewportsButton.SetActive(true);
            viewportsButton.GetComponent<Button>().enabled = false;
            viewportsButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.2F);
        }
        else
        {
            // Outside AR the viewports button is clickable again and at full opacity.
            viewportsButton.GetComponent<Button>().enabled = true;
            viewportsButton.GetComponent<Image>().color = new Color(1, 1, 1, 1F);
        }
        
    }

    public void ToggleLabels()
    {
        areLabelsOn = !areLabelsOn;

        labelButtonOn.SetActive(!areLabelsOn);
        labelButtonOff.SetActive(areLabelsOn);

        labels.SetActive(areLabelsOn);
    }

    /// <summary>
    /// Runs every frame from Update. Active buttons are placed from the local origin upward, 200
    /// units apart, in array order. With only dockButtons[1] active it sits at y 0; with both
    /// active, [0] sits at 0 and [1] at 200.
    /// </summary>
    public void ManageDockButtons()
    {
        Vector3 buttonPosition = Vector3.zero;

        for (int i = 0; i < dockButtons.Length; i++)
        {
            if (dockButtons[i].activeSelf)
            {
                dockButtons[i].transform.localPosition = buttonPosition;
                buttonPosition = new Vector3(buttonPosition.x, buttonPosition.y + 200, buttonPosition.z); // each button starts from bottom of anchor point and builds upwards
            }
        }
    }

    /// <summary>
    /// At most one of the 24 sub-popups ends up active: the one matching currentPopupMode and
    /// currentSubPopup. For example, p3 with benefits shows only popup3SubPopups[1].
    /// </summary>
    public void ManagePopupContent()
    {
        popup1SubPopups[0].SetActive(currentPopupMode == popupMode.p1 && currentSubPopup == subPopup.overview);
        popup1SubPopups[1].SetActive(currentPopupMode == popupMode.p1 && currentSubPopup == subPopup.benefits);
        popup1SubPopups[2].SetActive(currentPopupMode == popupMode.p1 && currentSubPopup == subPopup.experience);

        popup2SubPopups[0].SetActive(currentPopupMode == popupMode.p2 && currentSubPopup == subPopup.overview);
        popup2SubPopups[1].SetActive(currentPopupMode == popupMode.p2 && currentSubPopup == subPopup.benefits);
        popup2SubPopups[2].SetActive(currentPopupMode == popupMode.p2 && currentSubPopup == subPopup.experience);

        popup3SubPopups[0].SetActive(currentPopupMode == popupMode.p3 && currentSubPopup == subPopup.overview);
        popup3SubPopups[1].SetActive(currentPopupMode == popupMode.p3 && currentSubPopup == subPopup.benefits);
        popup3SubPopups[2].SetActive(currentPopupMode == popupMode.p3 && currentSubPopup == subPopup.experience);

        popup4SubPopups[0].SetActive(currentPopupMode == popupMode.p4 && currentSubPopup == subPopup.overview);
        popup4SubPopups[1].SetActive(currentPopupMode == popupMode.p4 && currentSubPopup == subPopup.benefits);
        popup4SubPopups[2].SetActive(currentPopupMode == popupMode.p4 && currentSubPopup == subPopup.experience);

        popup5SubPopups[0].SetActive(currentPopupMode == popupMode.p5 && currentSubPopup == subPopup.overview);
        popup5SubPopups[1].SetActive(currentPopupMode == popupMode.p5 && currentSubPopup == subPopup.benefits);
        popup5SubPopups[2].SetActive(currentPopupMode == popupMode.p5 && currentSubPopup == subPopup.experience);

        popup6SubPopups[0].SetActive(currentPopupMode == popupMode.p6 && currentSubPopup == subPopup.overview);
        popup6SubPopups[1].SetActive(currentPopupMode == popupMode.p6 && currentSubPopup == subPopup.benefits);
        popup6SubPopups[2].SetActive(currentPopupMode == popupMode.p6 && currentSubPopup == subPopup.experience);

        popup7SubPopups[0].SetActive(currentPopupMode == popupMode.p7 && currentSubPopup == subPopup.overview);
        popup7SubPopups[1].SetActive(currentPopupMode == popupMode.p7 && currentSubPopup == subPopup.benefits);
        popup7SubPopups[2].SetActive(currentPopupMode == popupMode.p7 && currentSubPopup == subPopup.experience);

        popup8SubPopups[0].SetActive(currentPopupMode == popupMode.p8 && currentSubPopup == subPopup.overview);
        popup8SubPopups[1].SetActive(currentPopupMode == popupMode.p8 && currentSubPopup == subPopup.benefits);
        popup8SubPopups[2].SetActive(currentPopupMode == popupMode.p8 && currentSubPopup == subPopup.experience);
    }

    public void ManageSubPopupButtons()
    {
        // Highlights the tab that matches currentSubPopup and unhighlights the other two.
        overviewButton.ModifyButton(currentSubPopup == subPopup.overview, true);
        benefitsButton.ModifyButton(currentSubPopup == subPopup.benefits, true);
        experienceButton.ModifyButton(currentSubPopup == subPopup.experience, true);
    }
    

    private void Update()
    {
        // The reset button state and AR rotation update first, and the dock layout runs last, so
        // it places buttons toggled earlier in the same frame.
        ResetButtonUpdate();
        CameraARInteractionUpdate();

        // The factor deltaTime * 6 is about 0.1 at 60 fps, so the target covers roughly a tenth of
        // the remaining distance each frame.
        orbitCameraTarget.transform.position = Vector3.Slerp(orbitCameraTarget.transform.position, selectedPoint.transform.position, Time.deltaTime * 6);

        ManageDockButtons();
    }

    /// <summary>
    /// On iPhone, AR starts only after camera authorization, asking once and sending later denials
    /// to settings. Every other platform goes straight to ContinueAR.
    /// </summary>
    public void ButtonAR()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                bool alreadyAskedPermission = PlayerPrefs.HasKey(camPermissionPref);

                if (!alreadyAskedPermission)
                {
                    // The callback runs when the permission dialog finishes. It stores the key
                    // first, so later taps take the settings branch whatever the answer.
                    Application.RequestUserAuthorization(UserAuthorization.WebCam).completed += (async) =>
                    {
                        PlayerPrefs.SetInt(camPermissionPref, 1);
                        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
                        {
                            ContinueAR();
                            return;
                        }
                        Debug.Log("Camera permission not granted. AR cannot be enabled.");
                        ButtonFreeplay();
                    };

                    return; // we don't want to proceed to enable AR even if this is false, as permission dialog will still be waiting to display
                }
                else //user has already been prompted, but permission is still denied, send them to iOS permission settings
                {
                    // AR is not entered; the app falls back to freeplay before leaving for
                    // settings.
                    ButtonFreeplay();
                    Application.OpenURL("app-settings:");
                }
            }
            else
            {
                // AR permissions are granted, proceed to AR Mode
                ContinueAR();
            }
        }
        else //Android only supports prompting for camera permissions at the 'first use request' of the device, 
             //after which it always prompts to change in settings, so we assume we are okay.
        {
            ContinueAR();
        }
    }

    void ContinueAR()
    {
        // wasArModeOn lets ButtonClosePopups return here. ManageARMode reads currentMode, so
        // currentMode must be set before it is called.
        currentMode = mode.arMode;
        wasArModeOn = true;
        ManageModes();
        ManageARMode(true);
        ManageSideMenuButtons();
    }

    public void ButtonFreeplay()
    {
        currentMode = mode.freeplayMode;
        wasArModeOn = false;
        ManageModes();
        ManageARMode(false);
        // ManageARMode can show arMenu when a model is placed. This final call hides it again,
        // because arMenu is shown only in AR.
        ManageSideMenuButtons();
    }

    public void ButtonTutorial()
    {
        // Leaves wasArModeOn and the camera state as they are; only the panels change.
        currentMode = mode.tutorialMode;
        ManageModes();
    }

    public void ButtonMainMenu()
    {
        currentMode = mode.mainMenuMode;
        ManageModes();
    }

    public void ToggleARPlacementMode(bool enablePlacement)
    {
        // While placement is enabled the lock button shows; otherwise the unlock button shows.
        if (arModelController) { arModelController.PlacementMode = enablePlacement; }

        lockPlacementButton.SetActive(enablePlacement);
        unlockPlacementButton.SetActive(!enablePlacement);
    }

    public void ButtonOpenPopups()
    {
        if (tutorialTarget.activeSelf) { tutorialTarget.SetActive(false); }
        currentMode = mode.popupMode;
        ManageModes();
        // Clearing this pauses AR drag rotation and the AR reset button until TargetWasFound runs
        // again.
        targetFoundImage = false;
    }

    public void ButtonClosePopups()
    {
        // Returns to the mode that was active before the popups, and resets the tab to overview
        // for the next opening.
        currentMode = wasArModeOn ? mode.arMode : mode.freeplayMode;

        currentSubPopup = subPopup.overview;

        ManageModes();

        // Back in AR with no tracked target, this shows the tutorial hint again.
        if (wasArModeOn) { ManageModelVisibility(); }
    }

    public void ButtonSubPopup(int subPopupNumber)
    {
        // 0 selects overview and 1 selects benefits. Any other value, including a negative one,
        // selects experience.
        switch (subPopupNumber)
        {
            case 0:
                currentSubPopup = subPopup.overview;
                break;
            case 1:
                currentSubPopup = subPopup.benefits;
                break;
            default:
                currentSubPopup = subPopup.experience;
                break;
        }

        ManagePopupContent();
        ManageSubPopupButtons();
    }

    public void OpenCloseSubMenu(bool openSubMenu)
    {
        // The slide animation is driven through the SlideMenu component on subMenu, and the side
        // buttons are then refreshed from the new flag.
        isSubMenuOpen = openSubMenu;

        if (!openSubMenu)
        {
            subMenu.GetComponent<SlideMenu>().CloseMenu();
        }
        else
        {
            subMenu.GetComponent<SlideMenu>().OpenMenu();
        }

        ManageSideMenuButtons();
    }

    public void ToggleARMenu(bool isARModelVisible)
    {
        // Sets the AR menu directly; the next ManageSideMenuButtons call recomputes it from the
        // mode and placement state.
        arMenu.SetActive(isARModelVisible);
    }

    public void CloseSubMenuButRetainViewPorts()
    {
        viewportsStillActiveSubMenuClosed.SetActive(true);
        viewportsStillActiveSubMenuOpen.SetActive(false);

        // OpenCloseSubMenu then recomputes these indicators through ManageSideMenuButtons.
        OpenCloseSubMenu(false);
    }

    void InitalisePopupsOnStart()
    {
        // Selects the first popup tab and shows its content, and deselects and hides every other
        // tab.
        for (int i = 0; i < popupButtons.Length; i++)
        {
            if(i == 0)
            {
                popupButtons[i].ModifyButton(true, true);
                popupContents[0].SetActive(true);
            }
            else
            {
                popupButtons[i].ModifyButton(false, true);
                popupContents[i].SetActive(false);
            }
        }

        // Activates the overview page of every popup, so each one opens on overview the first
        // time.
        popup1SubPopups[0].SetActive(true);
        popup2SubPopups[0].SetActive(true);
        popup3SubPopups[0].SetActive(true);
        popup4SubPopups[0].SetActive(true);
        popup5SubPopups[0].SetActive(true);
        popup6SubPopups[0].SetActive(true);
        popup7SubPopups[0].SetActive(true);
        popup8SubPopups[0].SetActive(true);
    }

    public void ChangePopup(int popupNumber)
    {
        // Switching popups always starts on the overview tab.
        ButtonSubPopup(0);

        // Values 0 to 7 map to p1 to p8. Any other value leaves currentPopupMode unchanged, while
        // the loop below deselects every button and hides every content panel.
        switch (popupNumber)
        {
            case 0:
                currentPopupMode = popupMode.p1;
                break;
            case 1:
                currentPopupMode = popupMode.p2;
                break;
            case 2:
                currentPopupMode = popupMode.p3;
                break;
            case 3:
                currentPopupMode = popupMode.p4;
                break;
            case 4:
                currentPopupMode = popupMode.p5;
                break;
            case 5:
                currentPopupMode = popupMode.p6;
                break;
            case 6:
                currentPopupMode = popupMode.p7;
                break;
            case 7:
                currentPopupMode = popupMode.p8;
                break;
        }

        // For example, popupNumber 2 highlights popupButtons[2] and shows only popupContents[2].
        for(int i = 0; i < popupButtons.Length; i++)
        {
            popupButtons[i].ModifyButton(popupNumber == i,true);
            popupContents[i].SetActive(popupNumber == i);
        }

        ManagePopupContent();
    }

    public void OpenWebPage(string url)
    {
        Application.OpenURL(url);
    }

    public void ManageARMode(bool arModeOn)
    {
        // Model yaw and the camera are reset before the cameras switch, so each mode starts from a
        // neutral pose.
        ResetModel();
        ManageModelVisibility();
        ResetCameraInstant();

        // Reads currentMode instead of arModeOn, so callers set the mode first. arModeOn is passed
        // only to the AR controller.
        freeplayCamera.SetActive(currentMode != mode.arMode);
        if(currentMode == mode.arMode) { arCamera.SetActive(true); } // camera off by default, ensures the first ARCore target enabled is the right camera
        arController.gameObject.SetActive(currentMode == mode.arMode); // will disable when not in use to save performance

        if (arController) { arController.IsAR = arModeOn; }
        if (arModelController) { arMenu.SetActive(arModelController.ModelPlaced); }
    }

    public void TargetWasFound(string targetName)
    {
        targetFoundImage = true;

        // When the table target is found, the cylinder target is deactivated, leaving the table as
        // the only tracked target.
        if(targetName == imageTargetTableName)
        {
            cylinderTarget.SetActive(false);
        }

        ManageModelVisibility();
    }

    public void TargetWasLost(string targetName)
    {
        targetFoundImage = false;

        // Losing either target zeroes the model's rotation and moves it to local z -1000.
        if (targetName == imageTargetTableName || targetName == imageTargetCylinderName)
        {
            model.transform.eulerAngles = Vector3.zero;
            model.transform.localPosition = new Vector3(0,0,-1000.0f);
        }

        ManageModelVisibility();
    }

    public void ManageModelVisibility()
    {
        print("Manage Model Visibility: " + targetFoundImage.ToString());
        // only hide tutorial if target has been found
        if (currentMode == mode.popupMode)
        {
            tutorialTarget.SetActive(false);
        }
        else
        {
            // The tutorial hint shows only in AR while no target is tracked; popup mode always
            // hides it.
            tutorialTarget.SetActive(currentMode == mode.arMode && !targetFoundImage);
        }
    }

    void CameraARInteractionUpdate()
    {
        // Drag rotation runs only while a target is tracked. A touch takes priority over the mouse
        // for the pointer position.
        if (targetFoundImage)
        {
            Ray r = new Ray();

            // Works out if the touch is inside a UI Canvas
            if (Input.touchCount >= 1)
            {
                r = uiCamera.ScreenPointToRay(Input.GetTouch(0).position);

                if (firstPress)
                {
                    dragStartPosition = Input.GetTouch(0).position;
                }

            }
            else
            {
                r = uiCamera.ScreenPointToRay(Input.mousePosition);

                if (firstPress)
                {
                    dragStartPosition = Input.mousePosition;
                }
            }

            RaycastHit h;

            // A ray from the UI camera that hits any collider on the first frame of a press
            // disables rotation for the whole press.
            if (Physics.Raycast(r, out h, Mathf.Infinity))
            {
                if (firstPress)
                {
                    interactionEnabled = false;
                }
            }

            Vector3 dragPosition;

            if (Input.touchCount >= 1)
            {
                dragPosition = Input.GetTouch(0).position;

            }
            else
            {
                dragPosition = Input.mousePosition;
            }
            
            if (!dragEnabled)
            {
                // Once the pointer moves more than rotateThreshold from where the press started,
                // dragging stays enabled until release.
                dragEnabled = Vector3.Distance(dragStartPosition, dragPosition) > rotateThreshold;
            }
            


            if (interactionEnabled)
            {

                if (Input.touchCount == 1 && dragEnabled)
                {
                    // Yaw change is the touch's x delta times the orbit controller's
                    // rotationSpeedMinDist times 0.003, clamped to ±14 degrees per frame. A 100 px
                    // delta at speed 20 gives 6, so xDeg falls by 6.
                    xDeg -= Mathf.Clamp(Input.GetTouch(0).deltaPosition.x * freeplayCamera.GetComponent<OrbitCameraController>().rotationSpeedMinDist * 0.003f, -14f, 14f);
                    desiredRotation = Quaternion.Euler(0, xDeg, 0);

                }
                else if (Input.GetMouseButton(0) && Input.touchCount == 0 && dragEnabled)
                {
                    // The mouse uses the Mouse X axis times rotationSpeedMaxDist times 0.02. An
                    // axis value of 2 at speed 20 gives 0.8 degrees.
                    xDeg -= Mathf.Clamp(Input.GetAxis("Mouse X") * freeplayCamera.GetComponent<OrbitCameraController>().rotationSpeedMaxDist * 0.02f, -14f, 14f);
                    desiredRotation = Quaternion.Euler(0, xDeg, 0);

                }
            }

            firstPress = false;

            // With no button held and no touch, all per-press state resets for the next press.
            if (!Input.GetMouseButton(0) && Input.touchCount == 0)
            {
                interactionEnabled = true;
                firstPress = true;
                dragEnabled = false;
            }

            currentRotation = model.transform.rotation;

            // Eases the model toward desiredRotation every tracked frame, so a reset that zeroes
            // desiredRotation animates back instead of snapping.
            rotation = Quaternion.Slerp(currentRotation, desiredRotation, Time.deltaTime * freeplayCamera.GetComponent<OrbitCameraController>().motionDampening);

            model.transform.rotation = rotation;
        }
    }

    /// <summary>
    /// Restores unit scale and zero yaw on the model, and zero rotation on the table target.
    /// </summary>
    void ResetModel()
    {
        desiredScale = 1.0f;

        model.transform.localScale = Vector3.one;

        xDeg = 0;

        desiredRotation = Quaternion.Euler(0, xDeg, 0);
        currentRotation = desiredRotation;

        tableTarget.transform.eulerAngles = Vector3.zero;
    }

    public void ResetCamera()
    {
        // Outside AR the orbit camera eases back. In AR only the desired yaw is zeroed, and the
        // model then slerps back in CameraARInteractionUpdate.
        if (currentMode != mode.arMode)
        {
            freeplayCamera.GetComponent<OrbitCameraController>().Reset();
        }
        else
        {
            desiredScale = 1.0f;
            xDeg = 0;
            desiredRotation = Quaternion.Euler(0, xDeg, 0);
        }

        // The reset button turns off here; ResetButtonUpdate turns it back on on a later frame if
        // the view has moved.
        resetButtonShouldBeOn = false;
        ManageResetButton();
    }

    void ResetCameraInstant()
    {
        if (currentMode != mode.arMode)
        {
            // Same split as ResetCamera, but the orbit camera jumps straight to its reset pose.
            freeplayCamera.GetComponent<OrbitCameraController>().InstantReset();
        }
        else
        {
            desiredScale = 1.0f;
            xDeg = 0;
            desiredRotation = Quaternion.Euler(0, xDeg, 0);
            currentRotation = Quaternion.Euler(0, xDeg, 0);
        }

        resetButtonShouldBeOn = false;
        ManageResetButton();
    }

    void ResetButtonUpdate()
    {
        // This method only turns the reset button on; the two reset methods are what turn it off.
        if (currentMode != mode.arMode) // bare in mind currentMode is only ever freeplay or AR
        {
            if (freeplayCamera.GetComponent<OrbitCameraController>().CameraHasMoved())
            {
                resetButtonShouldBeOn = true;
                ManageResetButton();
            }
        }
        else if (targetFoundImage && currentMode == mode.arMode)
        {
            // In AR the button turns on only while a target is tracked and either scale or yaw
            // differs from its default.
            if (desiredScale != 1.0f || xDeg != 0.0f)
            {
                resetButtonShouldBeOn = true;
                ManageResetButton();
            }
        }
    }

    void ManageResetButton()
    {
        // Outside AR, resetButtonShouldBeOn alone decides. In AR, the target must also be tracked.
        dockButtons[0].SetActive(resetButtonShouldBeOn && (targetFoundImage || currentMode != mode.arMode));
    }
    
}
