/*
 * Runs a scripted tutorial scene through a step counter, and StepsCallback advances it. Awake
 * records the model's child piece renderers and their centres. Start waits for ReadyStart, then
 * either plays the top-speaker intro and moves the first piece itself, or shows a welcome dialog
 * that CloseDialog continues. Piece placements arrive through PolygonSetted and the coroutines,
 * and each one calls StepsCallback. Many of its cases schedule the next StepsCallback with Invoke,
 * so the flow passes through the first batch of pieces, a four-piece batch, a win screen and a
 * library dialog. StopTutorial, ApplicationPause and CloseDialog read the same step value to
 * choose analytics events, and `block` is switched on while animations run and off when the player
 * must act.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// The whole model; Awake treats its direct children as the individual pieces.
    /// </summary>
    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// One renderer per direct child of spriteRenderer, in hierarchy order; PolygonSetted, SetState
    /// and MovePolySetAnimated use the same index here, in polygonUIs and in centers.
    /// </summary>
    public SpriteRenderer[] modelSpriteRenderers { get; private set; }
    public RectTransform bounds;
    public RectTransform uiModelWinPos;
    public TutorialUIpolygons[] polygonUIs;
    public StageUI first;
    public StageUI second;
    public Camera castCamera;
    public Animation anim2partPolygons;
    public Graphic[] whiteElements;
    public Material solid;
    public Material gradient;
    public GameObject stopTutorial;
    /// <summary>
    /// Awake fills all three sprites of each entry with the piece's own sprite, so SetState visibly
    /// changes only material and depth.
    /// </summary>
    private FillSprites[] modelSprites;
    /// <summary>
    /// Switched on while scripted animations play and off when the player is expected to act.
    /// </summary>
    public GameObject block;
    [Header("Finger")]
    public Transform finger;
    public Transform fingerFrom;
    public Transform fingerTo;
    public Image fingerImage;
    [Header("Speaker")]
    public Animation fullscreenDialogAnim;
    public LanguagedText fullscreenDialogText;
    public LanguagedText fullscreenButtonText;
    public Animation topDialogAnim;
    public LanguagedText topDialogText;
    public TopDialogView topDialogView;
    public Canvas canvasSpeakers;
    private Vector2[] sizes;
    private Vector2 size;
    private LocalizeKeys tempTextKey;
    private ImageInfo imageInfo;
    /// <summary>
    /// Tutorial progress; starts at 0 and only StepsCallback increments it.
    /// </summary>
    private int step;
    /// <summary>
    /// Becomes true at the end of Start; until then SendEvent drops every event.
    /// </summary>
    private bool _activateTutorialEvents;
    public float totalScale { get; private set; }
    public float strokeSize { get; private set; }
    public float zoom { get; private set; }
    /// <summary>
    /// World-space centre of the whole model, captured once in Awake before any piece moves.
    /// </summary>
    public Vector2 center { get; private set; }
    /// <summary>
    /// World-space centre of each piece, used with center to place a piece in MovePolySetAnimated.
    /// </summary>
    public Vector2[] centers { get; private set; }
    /// <summary>
    /// Static flag set from outside; while false the hint loop in ShowLetsPutPuzzle idles or aborts
    /// its current cycle.
    /// </summary>
    public static bool LetsRepeat = true;
    /// <summary>
    /// The hint loop keeps running only while this is true.
    /// </summary>
    public static bool LetsRepeatStop = true;
    /// <summary>
    /// Start polls this before doing anything beyond the initial setup.
    /// </summary>
    public static bool ReadyStart = true;

    private void Awake()
    {
        // Enumerating a Transform yields only its immediate children, and each child must have a
        // SpriteRenderer, or the null entry makes the ConvertAll below throw.
        var pieces = new List<SpriteRenderer>();
        foreach (Transform piece in spriteRenderer.transform)
            pieces.Add(piece.GetComponent<SpriteRenderer>());
        modelSpriteRenderers = pieces.ToArray();
        modelSprites = Array.ConvertAll(modelSpriteRenderers, piece => new FillSprites { unactive = piece.sprite, active = piece.sprite, done = piece.sprite });
        center = spriteRenderer.bounds.center;
        centers = Array.ConvertAll(modelSpriteRenderers, piece => (Vector2)piece.bounds.center);
    }

    /// <summary>
    /// Runs as async void on Unity's main thread, so each await resumes inside the scene.
    /// </summary>
    private async void Start()
    {
        // The speaker canvas starts at sorting order 98 and is raised to 100 once the top speaker
        // is used, here or in CloseDialog case 0.
        canvasSpeakers.sortingOrder = 98;
        stopTutorial.SetActive(AppData.TutorialCompleted);
        block.SetActive(false);
        await new WaitUntil(() => ReadyStart);
        SceneTools.EnableEventSystem();
        block.SetActive(true);
        Dictionary<string, string> temp = new Dictionary<string, string>();
        // Returning players skip the welcome dialog: text2 appears on the top speaker after 1.3 s,
        // and 5 s later the first piece (step 0) moves in, as CloseDialog case 0 does for new
        // players.
        if (AppData.TutorialCompleted)
        {
            temp["placement"] = "more";
            canvasSpeakers.sortingOrder = 100;
            topDialogText.SetText(LocalizeKeys.tutorial_text2);
            await Task.Delay(1300);
            ShowTopSpeaker();
            await Task.Delay(5000);
            MovePolySet();
        }
        else
        {
            temp["placement"] = "start";
            await Task.Delay(1000);
            ShowFullscreenSpeaker();
            await Task.Delay(500);
            block.SetActive(false);
        }
        // Sent through EventManager directly because _activateTutorialEvents is still false at
        // this point.
        EventManager.SendEvent(EventToken.tutorial_screenWelcome_displayed, temp);
        _activateTutorialEvents = true;
        // The pause handler is attached only after Start finishes, so a pause before that is not
        // reported.
        MainManager.Instance.ChangeAplicationPauseState += ApplicationPause;
    }

    /// <summary>
    /// Collects the pairs into a dictionary, where a repeated key keeps its last value; with no
    /// pairs, null is passed instead, e.g. SendEvent(token) sends null while one pair sends
    /// {"action":"close"}.
    /// </summary>
    private void SendEvent(EventToken token, params KeyValuePair<string, string>[] pairs)
    {
        if (!_activateTutorialEvents)
            return;
        Dictionary<string, string> temp = new Dictionary<string, string>();
        foreach (var v in pairs)
        {
            temp[v.Key] = v.Value;
        }
        if (temp.Count == 0)
            temp = null;
        EventManager.SendEvent(token, temp);
    }

    /// <summary>
    /// Reports "close" for the screen matching the current step and then always loads the menu; a
    /// step above 13 sends no event.
    /// </summary>
    public void StopTutorial()
    {
        // Maps step to screen: 0 welcome, 1–5 first play screen, 6–9 four-piece screen, 10–12
        // complete screen, 13 library.
        switch (step)
        {
            case 0:
                {
                    SendEvent(EventToken.tutorial_screenWelcome_action, new KeyValuePair<string, string>("action", "close"));
                    break;
                }
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                {
                    SendEvent(EventToken.tutorial_play1Screen_action, new KeyValuePair<string, string>("action", "close"));
                    break;
                }
            case 6:
            case 7:
            case 8:
            case 9:
                {
                    SendEvent(EventToken.tutorial_play4Screen_action, new KeyValuePair<string, string>("action", "close"));
                    break;
                }
            case 10:
            case 11:
            case 12:
                {
                    SendEvent(EventToken.tutorial_completeScreen_action, new KeyValuePair<string, string>("action", "close"));
                    break;
                }
            case 13:
                {
                    SendEvent(EventToken.tutorial_libraryScreen_action, new KeyValuePair<string, string>("action", "close"));
                    break;
                }
        }
        SceneTools.LoadScene(BuildScene.Menu);
    }

    /// <summary>
    /// State 0 shows the inactive sprite pushed back to z 0.1, state 1 the active sprite pulled
    /// forward to z -0.1, and state 2 the done sprite with the gradient material at z 0; other
    /// values change nothing. Every case also resets local x and y to 0.
    /// </summary>
    private void SetState(int index, int state)
    {
        switch (state)
        {
            case 0:
                modelSpriteRenderers[index].material = solid;
                modelSpriteRenderers[index].sprite = modelSprites[index].unactive;
                modelSpriteRenderers[index].transform.localPosition = new Vector3(0, 0, 0.1f);
                break;
            case 1:
                modelSpriteRenderers[index].material = solid;
                modelSpriteRenderers[index].sprite = modelSprites[index].active;
                modelSpriteRenderers[index].transform.localPosition = new Vector3(0, 0, -0.1f);
                break;
            case 2:
                modelSpriteRenderers[index].material = gradient;
                modelSpriteRenderers[index].sprite = modelSprites[index].done;
                modelSpriteRenderers[index].transform.localPosition = Vector3.zero;
                break;
            default:
                break;
        }
    }

    private void HideTopSpeaker()
    {
        topDialogAnim.Play("Dialog Top hide");
    }

    private void ShowTopSpeaker()
    {
        topDialogAnim.Play("Dialog Top show");
        AudioManager.PlayPopup();
    }

    private void ChangeTopSpeaker(LocalizeKeys text)
    {
        topDialogView.key = text;
        topDialogAnim.Play("Dialog Top next");
    }

    private void HideFullscreenSpeaker()
    {
        fullscreenDialogAnim.Play("Dialog hide");
    }

    private void ShowFullscreenSpeaker()
    {
        fullscreenDialogAnim.Play("Dialog show");
        AudioManager.PlayPopup();
    }

    /// <summary>
    /// Finishing piece 2 marks it done and raises pieces 3 to 6, the second batch, to active; any
    /// other index is only marked done. Each call advances step exactly once.
    /// </summary>
    public void PolygonSetted(int index)
    {
        switch (index)
        {
            case 2:
                SetState(2, 2);
                SetState(3, 1);
                SetState(4, 1);
                SetState(5, 1);
                SetState(6, 1);
                StepsCallback();
                break;
            default:
                SetState(index, 2);
                StepsCallback();
                break;
        }
    }

    /// <summary>
    /// Auto-places the piece whose index equals the current step, which is 0 on the first call and
    /// 1 on the second.
    /// </summary>
    private void MovePolySet()
    {
        StartCoroutine(MovePolySetAnimated());
    }

    private void OnDestroy()
    {
        // MainManager outlives the tutorial scene.
        if (MainManager.Instance != null)
            MainManager.Instance.ChangeAplicationPauseState -= ApplicationPause;
    }

    /// <summary>
    /// Only going to the background is reported; resuming sends nothing, and the step-to-screen
    /// mapping matches StopTutorial.
    /// </summary>
    private void ApplicationPause(bool pause)
    {
        if (pause)
        {
            switch (step)
            {
                case 0:
                    {
                        SendEvent(EventToken.tutorial_screenWelcome_action, new KeyValuePair<string, string>("action", "appInBackground"));
                        break;
                    }
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    {
                        SendEvent(EventToken.tutorial_play1Screen_action, new KeyValuePair<string, string>("action", "appInBackground"));
                        break;
                    }
                case 6:
                case 7:
                case 8:
                case 9:
                    {
                        SendEvent(EventToken.tutorial_play4Screen_action, new KeyValuePair<string, string>("action", "appInBackground"));
                        break;
                    }
                case 10:
                case 11:
                case 12:
                    {
                        SendEvent(EventToken.tutorial_completeScreen_action, new KeyValuePair<string, string>("action", "appInBackground"));
                        break;
                    }
                case 13:
                    {
                        SendEvent(EventToken.tutorial_libraryScreen_action, new KeyValuePair<string, string>("action", "appInBackground"));
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Increments first and then switches on the old value, so the Nth call (counting from 0) runs
    /// case N and leaves step at N+1. Invoke uses the method name as a string, so renaming this
    /// breaks the chained calls.
    /// </summary>
    private void StepsCallback()
    {
        step++;
        switch (step - 1)
        {
            // The first piece has been auto-placed; step is now 1, so MovePolySet moves piece 1.
            case 0:
                SendEvent(EventToken.tutorial_play1Screen_displayed);
                MovePolySet();
                break;
            case 1:
                // Chains straight on to case 2 after 0.1 s.
                Invoke("StepsCallback", 0.1f);
                break;
            case 2:
                ChangeTopSpeaker(LocalizeKeys.tutorial_text3);
                Invoke("StepsCallback", 1f);
                break;
            case 3:
                // Piece 2 is left for the player: input opens, and the finger hint loop starts
                // until PolygonSetted(2) arrives.
                block.SetActive(false);
                SendEvent(EventToken.tutorial_play1Animation_displayed);
                ShowLetsPutPuzzle();
                break;
            case 4:
                SendEvent(EventToken.tutorial_play1Screen_action, new KeyValuePair<string, string>("action", "fitPuzzle1"));
                first.AnimateComplete(-1);
                second.AnimateNow(0.3f);
                AudioManager.PlayStep();
                ChangeTopSpeaker(LocalizeKeys.tutorial_text4);
                Invoke("StepsCallback", 1f);
                // Input stays blocked until case 5 schedules EnableTouches.
                block.SetActive(true);
                break;
            case 5:
                // Swaps the polygon UI groups by hiding the parent of polygonUIs[2] and showing
                // the parent of polygonUIs[3], then unblocks input once the "Show 2 part" clip has
                // played.
                polygonUIs[2].transform.parent.gameObject.SetActive(false);
                polygonUIs[3].transform.parent.gameObject.SetActive(true);
                anim2partPolygons.Play("Show 2 part");
                AudioManager.PlayNewPuzzles();
                Invoke("EnableTouches", anim2partPolygons.GetClip("Show 2 part").length);
                SendEvent(EventToken.tutorial_play4Screen_displayed);
                break;
            // Cases 6 to 9 are the four placements of the second batch, each reached through
            // PolygonSetted.
            case 6:
                SendEvent(EventToken.tutorial_play4Screen_action, new KeyValuePair<string, string>("action", "fitPuzzle1"));
                second.AnimateSet();
                AudioManager.PlaySet();
                break;
            case 7:
                SendEvent(EventToken.tutorial_play4Screen_action, new KeyValuePair<string, string>("action", "fitPuzzle2"));
                second.AnimateSet();
                AudioManager.PlaySet();
                break;
            case 8:
                SendEvent(EventToken.tutorial_play4Screen_action, new KeyValuePair<string, string>("action", "fitPuzzle3"));
                second.AnimateSet();
                AudioManager.PlaySet();
                break;
            case 9:
                SendEvent(EventToken.tutorial_play4Screen_action, new KeyValuePair<string, string>("action", "fitPuzzle4"));
                block.SetActive(true);
                first.AnimateCompletePrevius(0);
                second.AnimateComplete(0);
                HideTopSpeaker();
                Invoke("StepsCallback", 1f);
                AudioManager.PlaySet();
                // After the last piece, the whole-model renderer is shown and every piece renderer
                // is hidden.
                spriteRenderer.enabled = true;
                foreach (var v in modelSpriteRenderers)
                {
                    v.enabled = false;
                }
                break;
            case 10:
                AudioManager.PlayStep();
                // TheEndAnimation calls back into case 11 when its fade ends.
                StartCoroutine(TheEndAnimation());
                break;
            case 11:
                if (AppData.TutorialCompleted)
                    stopTutorial.SetActive(false);
                // Opens the win window, which OpenWinScreenAnimation then animates; step is 12
                // until CloseDialog continues.
                GameManager.CurrentWorkData = new WorkData("embedded_tutorial", false, null, null);
                OpenWinScreenAnimation(WindowsManager.Instance.OpenWindow("Win"));
                break;
            case 12:
                if (AppData.TutorialCompleted)
                {
                    SceneTools.LoadScene(BuildScene.Menu);
                }
                else
                {
                    // On a first completion Android goes straight to the menu, while iOS keeps
                    // this object, the camera and the dialog canvas alive across the load so
                    // LoadMainMenu can show the library dialog at step 13.
                    AppData.TutorialCompleted = true;
                    if (DeviceTools.IsAndroid)
                    {
                        SceneTools.LoadScene(BuildScene.Menu);
                    }
                    if (DeviceTools.IsIos)
                    {
                        DontDestroyOnLoad(gameObject);
                        DontDestroyOnLoad(castCamera.gameObject);
                        DontDestroyOnLoad(fullscreenDialogAnim.transform.parent.parent.gameObject);
                        LoadMainMenu();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Scheduled by Invoke in case 5, after the "Show 2 part" clip has finished.
    /// </summary>
    private void EnableTouches()
    {
        block.SetActive(false);
    }

    /// <summary>
    /// One hint cycle: the finger scales in at fingerFrom over 0.5 s, polygon 2 pulses, the finger
    /// slides to fingerTo over 0.7 s, then piece 2's tint pulses as the finger fades, and the loop
    /// waits 3 s before repeating. A false LetsRepeat at any check ends the cycle, hides the finger
    /// through PauseAnimate and waits.
    /// </summary>
    private async void ShowLetsPutPuzzle()
    {
        while (LetsRepeatStop)
        {
            await Task.Delay(1);
            if (!LetsRepeat)
                continue;
            // Unity's overloaded equality treats a destroyed component as null, so nothing in the
            // scene is touched after this object is destroyed.
            if (this != null)
            {
                finger.gameObject.SetActive(true);
                finger.position = fingerFrom.position;
                fingerImage.color = Color.white;
                await GameObjectTools.CycleAsync(0.5f, (delta) => fingerImage.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, delta));
                if (LetsRepeat == false)
                {
                    PauseAnimate();
                    await Task.Delay(3000);
                    continue;
                }
                // Scale is 1 × scale at delta 0 and 1 and peaks at 1.25 × scale at delta 0.5, e.g.
                // 1.25 - |0 - 0.5| / 2 = 1.0.
                Action<float> a = (delta) => polygonUIs[2].transform.localScale = Vector3.one * (1.25f - Mathf.Abs(delta - 0.5f) / 2f) * polygonUIs[2].scale;
                // Progress is driven by frame time, so the pulse lasts about 0.5 s whatever the
                // delay granularity.
                for (float del = 0f; del < 1f; del += Time.deltaTime / 0.5f)
                {
                    a.SafeInvoke(del);
                    await Task.Delay(1);
                    if (LetsRepeat == false)
                        break;
                }
                if (LetsRepeat == false)
                {
                    PauseAnimate();
                    await Task.Delay(3000);
                    continue;
                }
                // Snaps the polygon back to exactly 1 × scale after the loop.
                a.SafeInvoke(1f);
                finger.position = fingerFrom.position;
                await GameObjectTools.CycleAsync(0.7f, (delta) => finger.position = Vector3.Lerp(fingerFrom.position, fingerTo.position, delta));
                if (LetsRepeat == false)
                {
                    await GameObjectTools.CycleAsync(0.5f, (delta) => fingerImage.color = new Color(1, 1, 1, 1 - delta));
                    PauseAnimate();
                    await Task.Delay(2500);
                    continue;
                }
                await GameObjectTools.CycleAsync(0.5f, (delta) =>
                {
                    // Brightness runs 1.0 → 0.75 → 1.0 over the cycle; alpha is forced back to 1
                    // because multiplying Color.white also scales alpha.
                    Color color = Color.white * (0.75f + Mathf.Abs(delta - 0.5f) / 2f);
                    color.a = 1;
                    modelSpriteRenderers[2].material.color = color;
                    fingerImage.color = new Color(1, 1, 1, 1 - delta);
                });
                finger.gameObject.SetActive(false);
                await Task.Delay(3000);
            }
        }
    }

    /// <summary>
    /// Restores the state a cut-short hint cycle can leave behind: a visible finger and a tinted
    /// piece 2.
    /// </summary>
    private void PauseAnimate()
    {
        finger.gameObject.SetActive(false);
        modelSpriteRenderers[2].material.color = Color.white;
    }

    /// <summary>
    /// Plays the window's "Opening" clip, waits until the app is in the foreground, slides the
    /// model to uiModelWinPos over 0.5 s, and then reuses the fullscreen dialog with text5 and a
    /// continue button. Input opens after 1 s so CloseDialog can handle step 12.
    /// </summary>
    private async void OpenWinScreenAnimation(WindowInfo wi)
    {
        wi.GetComponent<Animation>().Play("Opening");
        WinWindow ww = wi.GetComponent<WinWindow>();
        ImagesInfo allImages = await DataManager.Instance.GetImages(false, true);
        ImageInfo ii1 = allImages.GetImageInfoByID("20181003104927159503477");
        ImageInfo ii2 = allImages.GetImageInfoByID("2018092615250059459489");
        await new WaitUntil(() => !DeviceTools.AppInBackground);
        Vector3 from = spriteRenderer.transform.position;
        // The offset is computed once, so the slide is a straight linear path from the starting
        // position.
        Vector3 offset = uiModelWinPos.transform.position - from;
        await GameObjectTools.CycleAsync(0.5f, (delta) => spriteRenderer.transform.position = from + offset * delta);
        fullscreenDialogText.SetText(LocalizeKeys.tutorial_text5);
        fullscreenButtonText.SetText(LocalizeKeys.button_continue);
        await Task.Delay(500);
        ShowFullscreenSpeaker();
        SendEvent(EventToken.tutorial_completeScreen_displayed);
        await Task.Delay(1000);
        block.SetActive(false);
    }

    /// <summary>
    /// iOS first-run path: waits for the dialog hide clip, loads the menu, then shows text6 in the
    /// surviving fullscreen dialog, which CloseDialog case 13 finally closes.
    /// </summary>
    private async void LoadMainMenu()
    {
        block.SetActive(true);
        await new WaitForSeconds(fullscreenDialogAnim.GetClip("Dialog hide").length);
        // DestroyChildren clears this object's children once the menu is loaded. The root, camera
        // and dialog canvas stay alive.
        await SceneTools.LoadSceneAsync(BuildScene.Menu, true, action: DestroyChildren);
        // Input is blocked again while the library dialog is prepared.
        block.SetActive(true);
        SendEvent(EventToken.tutorial_libraryScreen_displayed);
        fullscreenDialogText.SetText(LocalizeKeys.tutorial_text6);
        await new WaitForSeconds(1.9f);
        ShowFullscreenSpeaker();
        await new WaitForSeconds(0.5f);
        block.SetActive(false);
    }

    /// <summary>
    /// Removes only the children of this object; the object itself stays until CloseDialog case 13
    /// destroys it.
    /// </summary>
    void DestroyChildren()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Fades every whiteElements graphic from alpha 0 to 1 over 0.45 s, then advances step from 11
    /// to 12 after a further 0.1 s.
    /// </summary>
    private IEnumerator TheEndAnimation()
    {
        yield return GameObjectTools.CycleCoroutine(0.45f, (delta) =>
        {
            foreach (var v in whiteElements)
            {
                v.color = new Color(1, 1, 1, delta);
            }
        });
        yield return new WaitForSeconds(0.1f);
        StepsCallback();
    }

    private IEnumerator MovePolySetAnimated()
    {
        // The piece index is read from step once, when the coroutine starts.
        int i = step;
        Transform move = polygonUIs[i].fill.transform;
        Transform to = modelSpriteRenderers[i].transform;
        yield return new WaitForSeconds(0.5f);
        // Offset is the piece-to-model centre difference with y negated, scaled by half the scale
        // ratio: a difference of (2, 1) with a ratio of 4 gives (4, -2); piece 1 is shifted a
        // further 7 units left.
        Vector2 offset = center - centers[i];
        Vector3 tempScale = Vector3.one * to.lossyScale.x / move.parent.lossyScale.x;
        offset.y = -offset.y;
        offset *= tempScale.x / 2f;
        if (i == 1)
        {
            offset -= new Vector2(7, 0);
        }
        yield return GameObjectTools.CycleCoroutine(0.15f, (delta) =>
        {
            // Each call lerps from the current values, so the piece eases toward the target scale
            // and position.
            move.localScale = Vector3.Lerp(move.localScale, tempScale, delta);
            move.localPosition = Vector3.Lerp(move.localPosition, offset, delta);
        });

        Vector3 startPos = move.position;
        Vector3 endPos = to.position;
        // Z is zeroed so the slide moves only across x and y.
        Vector3 duo = endPos - startPos;
        duo.z = 0;

        yield return new WaitForSeconds(0.4f);
        // The outline is shown for the slide and faded out by HideRenderer once the piece arrives.
        polygonUIs[i].outline.enabled = true;

        yield return GameObjectTools.CycleCoroutine(0.5f, (delta) => move.position = startPos + duo * delta);

        HideRenderer(polygonUIs[i].outline);
        move.gameObject.SetActive(false);
        SetState(i, 2);
        AudioManager.PlaySet();
        // Waits for the duration returned by first.AnimateSet, plus 0.3 s, before advancing the
        // step.
        yield return new WaitForSeconds(first.AnimateSet());
        yield return new WaitForSeconds(0.3f);
        StepsCallback();
    }

    /// <summary>
    /// Alpha always starts at 1 and shrinks by a factor of (1 - 10·deltaTime) per tick; at 60 fps
    /// that is about 0.83 per tick, so it falls below 0.01 after roughly 26 ticks. A frame longer
    /// than 0.1 s clamps the lerp and clears alpha at once.
    /// </summary>
    public static async void HideRenderer(SpriteRenderer renderer)
    {
        Color color = renderer.material.color;
        color.a = 1;
        while (color.a > 0.01f)
        {
            color.a = Mathf.Lerp(color.a, 0, Time.deltaTime * 10);
            renderer.material.color = color;
            await Task.Delay(1);
        }
        color.a = 0;
        renderer.material.color = color;
    }
    /// <summary>
    /// Sprites for one piece in each SetState state.
    /// </summary>
    [Serializable]
    private struct FillSprites
    {
        public Sprite unactive;
        public Sprite active;
        public Sprite done;
    }

    /// <summary>
    /// Continue button handler for the fullscreen dialog; it acts only at steps 0, 12 and 13.
    /// </summary>
    public void CloseDialog()
    {
        switch (step)
        {
            case 0:
                {
                    // Raises the speaker canvas, shows the top speaker 1 s later and starts moving
                    // piece 0 after 2.5 s, both scheduled by method name.
                    canvasSpeakers.sortingOrder = 100;
                    block.SetActive(true);
                    HideFullscreenSpeaker();
                    topDialogText.SetText(LocalizeKeys.tutorial_text2);
                    Invoke("ShowTopSpeaker", 1f);
                    Invoke("MovePolySet", 2.5f);
                    SendEvent(EventToken.tutorial_screenWelcome_action, new KeyValuePair<string, string>("action", "continue"));
                    break;
                }
            case 12:
                {
                    HideFullscreenSpeaker();
                    // Moves step from 12 to 13, which loads the menu or starts the iOS library
                    // path.
                    StepsCallback();
                    SendEvent(EventToken.tutorial_completeScreen_action, new KeyValuePair<string, string>("action", "continue"));
                    break;
                }
            case 13:
                {
                    HideFullscreenSpeaker();
                    const float waitTime = 0.1f;
                    // Destroys the objects kept alive in StepsCallback case 12 once the hide clip
                    // plus 0.1 s has passed, then requests notification permission.
                    float length = fullscreenDialogAnim.GetClip("Dialog hide").length + waitTime;
                    Destroy(gameObject, length);
                    Destroy(fullscreenDialogAnim.transform.parent.parent.gameObject, length);
                    Destroy(castCamera.gameObject, length);
                    LocalNotificationWrapper.Instance.CallPermission();
                    SendEvent(EventToken.tutorial_libraryScreen_action, new KeyValuePair<string, string>("action", "continue"));
                    break;
                }
        }
    }
}
