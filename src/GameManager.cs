/*
 * Runs one colouring session for the work held in the static CurrentWorkData. Start instantiates
 * the work's asset image and wires its events and the symbols panel to this manager. It then waits
 * for the layout to settle, positions the image and the photographer, replays the saved history
 * and fits the cameras. Taps go through CheckClickItem and TryClick, which colour matching pieces,
 * record steps and save a snapshot from time to time. When the image raises OnEnded, GameOver
 * animates the view, saves, sends completion events and opens the end window. All saves pass
 * through SaveWork, which the m_saving flag keeps to one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for CurrentWorkData; being static, it keeps its value across scene loads.
	/// </summary>
	private static WorkData m_workData;
	/// <summary>
	/// When true, InitGame skips the opening interstitial once and then clears the flag.
	/// </summary>
	public static bool RewardedGame;
	/// <summary>
	/// Sent as the "source" parameter of both the start and the completion events.
	/// </summary>
	public static string OpenedFrom = "library";
	public static GameManager Instance { get; private set; }

	public static WorkData CurrentWorkData {
		get => m_workData;
		// The previous work's asset image is unloaded before replacement, but only when that work
		// has ImageInfo.
		set {
			if(m_workData?.ImageInfo != null) {
				m_workData.UnloadAssetImage();
			}
			m_workData = value;
		}
	}

	[SerializeField] private ZoomCamera m_zoomCamera;
	[SerializeField] private UISymbolsPanel m_symbolsPanel;
	[SerializeField] private LayerMask m_modelLayer;
	[SerializeField] private PicturePhotographer m_picturePhotographer;
	[SerializeField] private RectTransform m_center;
	[SerializeField] private RectTransform m_globalCenter;
	[SerializeField] private RectTransform m_allContent;
	[SerializeField] private LayoutElement m_bottomUI;
	[SerializeField] private Animation m_endAnimation;
	[SerializeField] private Text m_congratzText;
	private const float MOVING_SPEED = 0.2f;
	private const float UI_MOVING_TIME = 0.8f;

	/// <summary>
	/// Starting at 1 makes the first counted tap save immediately; after that the counter resets to
	/// 10, so a save follows every tenth counted tap.
	/// </summary>
	private int m_countToSave = 1;
	private LayerSymbolItem m_currentSelectedSymbol;
	/// <summary>
	/// Set by the first back press so that repeated presses do not start more saves or scene loads.
	/// </summary>
	private bool m_backToMenuTapped;
	/// <summary>
	/// True while SaveWork runs; other saves and GameOver wait for it to clear.
	/// </summary>
	private bool m_saving;

	private void Awake() {
		Instance = this;
	}

	private void Start() {
		WindowsManager.Instance.OnEscape += BackToMenu;
		// With no chosen work there is nothing to build, so the menu is loaded instead.
		if(CurrentWorkData != null) {
			InitGame();
		}
		else {
			SceneTools.LoadSceneNative(BuildScene.Menu);
			DDebug.LogError("Work not choosed!");
		}
	}

	/// <summary>
	/// Removes every handler that InitGame added, checking each source for null first, and then
	/// unloads the asset image.
	/// </summary>
	private void OnDestroy() {
		Instance = null;
		if(WindowsManager.Instance != null) {
			WindowsManager.Instance.OnEscape -= BackToMenu;
		}
		if(CurrentWorkData?.AssetImageInstance != null) {
			CurrentWorkData.AssetImageInstance.OnSymbolSelected -= OnSelectedSymbol;
			CurrentWorkData.AssetImageInstance.OnEnded -= AssetImageInstanceOnOnEnded;
			CurrentWorkData.AssetImageInstance.OnSymbolEnded -= AssetImageInstanceOnOnSymbolEnded;
			CurrentWorkData.AssetImageInstance.OnSymbolProgressChanged -= AssetImageInstanceOnOnSymbolProgressChanged;
		}

		if(m_symbolsPanel != null) {
			m_symbolsPanel.OnSelectedSymbol -= OnSelectedSymbol;
		}
		if(m_zoomCamera != null) {
			m_zoomCamera.OnSizeCamera -= ZoomCameraOnOnSizeCamera;
		}
		if(m_workData == null) return;
		m_workData.UnloadAssetImage();
	}


	private async Task InitGame() {
		CurrentWorkData.AssetImageInstance = Instantiate(CurrentWorkData.AssetImagePrefab, GameConfig.Instance.AssetImagePosition, Quaternion.identity);
		CurrentWorkData.AssetImageInstance.NumberModelPtr = CurrentWorkData.AssetImagePrefab.NumberModelPtr;
		CurrentWorkData.AssetImageInstance.OnSymbolSelected += OnSelectedSymbol;
		CurrentWorkData.AssetImageInstance.OnEnded += AssetImageInstanceOnOnEnded;
		CurrentWorkData.AssetImageInstance.OnSymbolEnded += AssetImageInstanceOnOnSymbolEnded;
		CurrentWorkData.AssetImageInstance.OnSymbolProgressChanged += AssetImageInstanceOnOnSymbolProgressChanged;
		CurrentWorkData.AssetImageInstance.Init();
		CurrentWorkData.TotalCount = CurrentWorkData.AssetImageInstance.GetImages().Count;
		m_symbolsPanel.OnSelectedSymbol += OnSelectedSymbol;
		m_symbolsPanel.SetSymbols(CurrentWorkData.AssetImageInstance.GetSymbols());

		// Waits until m_center moves, which means layout has placed it, or until one second
		// passes, and then one more frame. This makes the positions read below reflect the final
		// layout.
		var yCenter = m_center.position.y;
		var endWaiting = Time.timeSinceLevelLoad + 1;
		await Awaiters.Until(() => yCenter != m_center.position.y || Time.timeSinceLevelLoad > endWaiting);
		await Awaiters.NextFrame;

		var center = (Vector2)m_center.position;
		// Shifts the image so that its Center lands on the global centre offset by the m_center
		// position.
		CurrentWorkData.AssetImageInstance.transform.position = -CurrentWorkData.AssetImageInstance.Center + (Vector2)m_globalCenter.position + center;
		m_picturePhotographer.transform.position = (Vector2)m_globalCenter.position + center;
		// Each history key is an index into GetImages; out-of-range keys are skipped. Replays are
		// forced, use the pointer fallback position and never count toward saving.
		if(CurrentWorkData.History.Count > 0) {
			foreach(var key in CurrentWorkData.History.Keys) {
				if(key < 0 || key >= CurrentWorkData.AssetImageInstance.GetImages().Count) continue;
				TryClick(CurrentWorkData.AssetImageInstance.GetImages()[key], Vector2.zero, true, false, false);
			}
		}
		// Passing null means no symbol has just ended, unlike OnSymbolEnded, which passes the
		// finished symbol.
		CurrentWorkData.AssetImageInstance.ActivateNextSymbol(null);

		var deltaH = CurrentWorkData.AssetImageInstance.TopLeftCorner.y - CurrentWorkData.AssetImageInstance.BottomRightCorner.y;
		var deltaW = CurrentWorkData.AssetImageInstance.BottomRightCorner.x - CurrentWorkData.AssetImageInstance.TopLeftCorner.x;
		// Shrinking the orthographic size by the smallest gap between the zoom box and the image
		// zooms the camera in so that the image fills the box more closely.
		var deltaOrto = GetDeltaOrto();
		m_zoomCamera.CameraPtr.orthographicSize -= deltaOrto;
		m_zoomCamera.InitStart();
		m_zoomCamera.OnSizeCamera += ZoomCameraOnOnSizeCamera;
		m_zoomCamera.SetModelBounds(m_center.position, new Vector2(22, 22));
		// Applies the starting zoom to the symbols before any OnSizeCamera event arrives.
		ZoomCameraOnOnSizeCamera(m_zoomCamera.CurrentZoom);
		// The photo camera size is 95% of the larger image side; for example, width 10 and height
		// 8 give 9.5.
		m_picturePhotographer.PhotoCamera.orthographicSize = Mathf.Max(deltaW * 0.95f, deltaH * 0.95f);
		// A completed work goes straight to the end window and skips the start events and the ad.
		if(CurrentWorkData.Completed) {
			LocalizationManager.Instance.GetCongratzString();
			WindowsManager.Instance
				.OpenWindow("Game Over")
				.GetComponent<GameOverWindow>()
				.Init(CurrentWorkData, false);
		}
		else {
			SendStartEvents();
			if(!RewardedGame) {
				MainManager.Instance.AdsProvider
					.ShowInterstitial("gameScreen_opened", false);
			}
			else {
				RewardedGame = false;
			}
		}
	}

	private float GetDeltaOrto() {
		// Takes the gap between the zoom box corners and the image corners on each side, then the
		// smaller gap horizontally and the smaller gap vertically. The vertical gap is returned if
		// it is smaller; otherwise the horizontal gap is scaled by the screen aspect ratio. For
		// example, a width gap of 2 on a 1080x1920 screen gives 1.125.
		var deltaLeft = m_zoomCamera.BoxBounds.m_leftTop.transform.position.x - CurrentWorkData.AssetImageInstance.TopLeftCorner.x;
		var deltaTop = m_zoomCamera.BoxBounds.m_leftTop.transform.position.y - (CurrentWorkData.AssetImageInstance.TopLeftCorner.y + CurrentWorkData.AssetImageInstance.transform.position.y);
		var deltaRight = CurrentWorkData.AssetImageInstance.BottomRightCorner.x - m_zoomCamera.BoxBounds.m_rightBottom.transform.position.x;
		var deltaBottom = CurrentWorkData.AssetImageInstance.BottomRightCorner.y  + CurrentWorkData.AssetImageInstance.transform.position.y - m_zoomCamera.BoxBounds.m_rightBottom.transform.position.y;
		var deltaWidth = Mathf.Min(Mathf.Abs(deltaLeft), Mathf.Abs(deltaRight));
		var deltaHeight = Mathf.Min(Mathf.Abs(deltaTop), Mathf.Abs(deltaBottom));
		return deltaHeight < deltaWidth ? deltaHeight : deltaWidth * (Screen.width / (float) Screen.height);
	}

	private void ZoomCameraOnOnSizeCamera(float zoom) {
		// Above a Coefficient of 0.9, symbols get a fixed zoom of 10; below it they get the
		// coefficient itself, so 0.5 gives 0.5 and 0.95 gives 10.
		CurrentWorkData.AssetImageInstance.GetSymbols().ForEach(item =>
			item.SetZoom(m_zoomCamera.Coefficient > 0.9f ? 10f : m_zoomCamera.Coefficient));
	}

	private void AssetImageInstanceOnOnSymbolProgressChanged(LayerSymbolItem symbolItem, float progress) {
	}

	private void AssetImageInstanceOnOnSymbolEnded(LayerSymbolItem symbolItem) {
		// Shows the finished symbol at full progress on the panel before the image moves on.
		m_symbolsPanel.SetProgressSymbol(symbolItem, 1);
		CurrentWorkData.AssetImageInstance.ActivateNextSymbol(symbolItem);
	}

	private async void AssetImageInstanceOnOnEnded() {
		// Marks the work completed first, so the save inside GameOver already sees a completed
		// work.
		CurrentWorkData.SetCompleted();
		GameOver();
	}

	public void CheckClickItem() {
		// Taps are ignored when no symbol is selected or when the pointer is off screen.
		if(m_currentSelectedSymbol == null) return;
		var clickPosition = Input.mousePosition;

		if(clickPosition.x < 0 || clickPosition.x >= Screen.width || clickPosition.y < 0 || clickPosition.y >= Screen.height) {
			return;
		}

		var ray = Camera.main.ScreenPointToRay(clickPosition);
		clickPosition = Camera.main.ScreenToWorldPoint(clickPosition);
		// The cast radius scales with the zoom coefficient, so a Coefficient of 0.4 gives 0.1. A
		// zero or negative coefficient is raised to 0.001.
		var radius = 0.25f * m_zoomCamera.Coefficient;
		if(radius <= 0) {
			radius = 0.001f;
		}
		var hit = Physics.SphereCastAll(ray, radius, CurrentWorkData.AssetImageInstance.MaxLayerNumber, m_modelLayer);
		if(hit.Length > 0) {
			var listImages = hit.Select(i => i.collider.GetComponent<LayerImageItem>());
			// Prefers an unfinished piece whose Key matches the selected symbol.
			var item = listImages.FirstOrDefault(i => !i.IsComplete && i.Key == m_currentSelectedSymbol.Key);
			if(item != null) {
				TryClick(item, clickPosition);
			}
			// Any other unfinished piece hit is tinted with the selected colour as a wrong pick.
			else {
				listImages.FirstOrDefault(i => !i.IsComplete)?.TryColor(clickPosition, m_currentSelectedSymbol);
			}
		}
	}

	private async void TryClick(LayerImageItem item, Vector2 clickPosition, bool isForce = false, bool isVibro = true, bool isSave = true) {
		// Acts only when the selected symbol is of type Symbol with the piece's key, or when the
		// call is forced.
		if((m_currentSelectedSymbol != null && m_currentSelectedSymbol.ItemType == GameEnums.Symboltems.Symbol && m_currentSelectedSymbol.Key == item.Key) || isForce) {
			// A zero position means that no point was given, so the current pointer position is
			// used instead.
			if(clickPosition == Vector2.zero) {
				clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			}
			// IsComplete is checked right after TryColor starts; the returned task is only awaited
			// before a save.
			var task = item.TryColor(clickPosition, m_currentSelectedSymbol, isForce);
			if(item.IsComplete) {
				if(!isForce) {
					CurrentWorkData.AssetImageInstance.OnUseSymbol(m_currentSelectedSymbol);
				}
				else {
					// Forced calls find the symbol by the piece's key, because the current
					// selection may be absent or different.
					CurrentWorkData.AssetImageInstance.OnUseSymbol(
						CurrentWorkData.AssetImageInstance.GetSymbols().FirstOrDefault(symbolItem => symbolItem.Key == item.Key));
				}
				// Steps are recorded only for unforced taps; replay already has them, and
				// CheatClicked adds its own.
				if(!isForce) {
					CurrentWorkData.AddStep(CurrentWorkData.AssetImageInstance.GetImages().IndexOf(item), clickPosition);
				}
			}
			if(isSave) {
				m_countToSave--;
				if(m_countToSave <= 0) {
					m_countToSave = 10;
					// Waits for the colouring to finish so that the snapshot includes it.
					await task;
					await SaveWork();
				}
			}
		}
	}

	public void OnSelectedSymbol(LayerSymbolItem layerSymbolItem) {
		// Reselecting the same symbol does nothing; otherwise the old symbol is unhighlighted and
		// deselected before the new one is highlighted.
		if(m_currentSelectedSymbol == layerSymbolItem) {
			return;
		}
		if(m_currentSelectedSymbol != null) {
			m_currentSelectedSymbol.SetHighlighted(false);
			m_symbolsPanel.SetDeselectSymbol(m_currentSelectedSymbol);
		}
		m_currentSelectedSymbol = layerSymbolItem;
		layerSymbolItem.SetHighlighted(true, false);
		m_symbolsPanel.SetSelectSymbol(layerSymbolItem);
	}

	public async void BackToMenu() {
		if(m_backToMenuTapped) return;
		m_backToMenuTapped = true;
		// The save finishes before the menu load begins.
		await SaveWork();
		SceneTools.LoadScene(BuildScene.Menu);
		MainManager.Instance.AdsProvider
			.ShowInterstitial("gameScreen_Back_tapped", false);
	}

	public async void Share() {
		// Opens the end window with the same false flag that InitGame uses for completed works.
		await SaveWork();
		WindowsManager.Instance
			.OpenWindow("Game Over")
			.GetComponent<GameOverWindow>()
			.Init(CurrentWorkData, false);
	}

	[ContextMenu("SAVE")]
	public async Task SaveWork() {
		// Waits out any running save and then claims the flag; the finally block clears it even
		// when a step throws.
		while(m_saving) {
			await new WaitUntil(() => !m_saving);
		}
		m_saving = true;

		try {
			foreach(var item in CurrentWorkData.AssetImageInstance.GetSymbols()) {
				// Symbol textures are hidden only while the photo is taken and are restored right
				// after.
				item.HideTexture();
			}

			var texture = m_picturePhotographer.TakeAPhoto(false);

			foreach(var item in CurrentWorkData.AssetImageInstance.GetSymbols()) {
				item.ResetTexture();
			}

			if(texture != null) {
				// Retries SetNewPreview every 0.1 seconds until it succeeds; only then is the
				// works list saved. A null photo skips both steps.
				while(!await CurrentWorkData.SetNewPreview(texture)) {
					await Awaiters.Seconds(0.1f);
				}
				await MainManager.Instance.SavedWorksList.Save(CurrentWorkData);
			}
		} finally {
			m_saving = false;
		}
	}

	public async void GameOver() {
		await AnimateEnding();
		// isActiveAndEnabled is checked after waits so that the sequence stops if this component
		// is disabled or destroyed meanwhile.
		if(!isActiveAndEnabled) return;
		await new WaitUntil(() => !m_saving);
		
		await Awaiters.NextFrame;
		if(!isActiveAndEnabled) return;
		await SaveWork();
		await Awaiters.NextFrame;
		
		// Incremented before SendEndEvents, so a first completion gives a count of 1 and sends the
		// first-completion milestone.
		AppData.PictureCompletedCount++;
		SendEndEvents();
		
		await Awaiters.NextFrame;
		if(!isActiveAndEnabled) return;

		WindowsManager.Instance
			.OpenWindow("Game Over")
			.GetComponent<GameOverWindow>()
			.Init(CurrentWorkData, true);
	}

	public void CheatClicked() {
		// Forces every piece and adds its step explicitly; each call still counts toward the save
		// counter.
		foreach(var item in CurrentWorkData.AssetImageInstance.GetImages()) {
			TryClick(item, item.transform.position, true, false);
			CurrentWorkData.AddStep(CurrentWorkData.AssetImageInstance.GetImages().IndexOf(item), item.transform.position);
		}
	}

	private void SendStartEvents() {
		var parameters = new Dictionary<string, string>();
		parameters["picture_id"] = CurrentWorkData.ImageID;
		parameters["status"] = CurrentWorkData.History.Count != 0 ? "continued" : "new";
		parameters["source"] = OpenedFrom;
		parameters["type"] = CurrentWorkData.ImageInfo.OriginAccessStatus.ToString().ToLower();
		parameters["pieces"] = CurrentWorkData.TotalCount.ToString();
		EventManager.SendEvent(EventToken.picture_opened, parameters);
	}

	private void SendEndEvents() {
		var count = AppData.PictureCompletedCount;
		// Only counts of 1, 2, 3, 5 and 10 send a milestone event; every completion also sends
		// picture_completed.
		switch(count) {
			case 1:
				EventManager.SendEvent(EventToken.picture_completed_1st);
				break;
			case 2:
				EventManager.SendEvent(EventToken.picture_completed_2nd);
				break;
			case 3:
				EventManager.SendEvent(EventToken.picture_completed_3rd);
				break;
			case 5:
				EventManager.SendEvent(EventToken.picture_completed_5th);
				break;
			case 10:
				EventManager.SendEvent(EventToken.picture_completed_10th);
				break;
		}
		var parameters = new Dictionary<string, string>();
		parameters["picture_id"] = CurrentWorkData.ImageID;
		parameters["source"] = OpenedFrom;
		parameters["type"] = CurrentWorkData.ImageInfo.OriginAccessStatus.ToString().ToLower();
		parameters["pieces"] = CurrentWorkData.TotalCount.ToString();
		EventManager.SendEvent(EventToken.picture_completed, parameters);
	}

	/// <summary>
	/// Returns 200 times the orthographic size, divided by the container's y scale and by the
	/// height. With nice set, the height is computed as if the screen were 1125 wide. For example,
	/// size 5, scale 1 and a 1125x2436 screen give about 0.41.
	/// </summary>
	public static float GetStrokeSize(Camera camera, Transform strokeContainer, bool nice = false) {
		var height = nice ? 1125 * Screen.height / (float) Screen.width : Screen.height;
		return 200 * camera.orthographicSize / strokeContainer.lossyScale.y / height;
	}

	private async Task AnimateEnding() {
		// Runs the camera reset, the centring and the bottom slide together with slow moving on,
		// then shows the congratulation text and waits for the animation plus 0.3 seconds.
		m_zoomCamera.SetSlowMoving(true);

		await Task.WhenAll(
			m_zoomCamera.ChangeToInit(),
			CentrateImage(),
			MoveBottom()
		);
		if(!isActiveAndEnabled) return;
		m_zoomCamera.SetSlowMoving(false);
		m_congratzText.text = LocalizationManager.Instance.GetCongratzString();
		m_endAnimation.Play();
		await new WaitForSeconds(m_endAnimation.clip.length);
		await new WaitForSeconds(0.3f);
	}

	private async Task CentrateImage() {
		// Each frame the image moves 20% of the remaining distance toward the global centre,
		// without the m_center offset used at start. A one-unit gap drops below 0.01 after about
		// 21 frames.
		var deltaAssetImage = Vector2.Distance(CurrentWorkData.AssetImageInstance.transform.position, -CurrentWorkData.AssetImageInstance.Center + (Vector2)m_globalCenter.position);
		var deltaPhotograph = Vector2.Distance(m_picturePhotographer.transform.position, m_globalCenter.position);
		while(deltaAssetImage > 0.01f || deltaPhotograph > 0.01f) {
			if(deltaAssetImage > 0.01f) {
				CurrentWorkData.AssetImageInstance.transform.position =
					Vector2.Lerp(CurrentWorkData.AssetImageInstance.transform.position, -CurrentWorkData.AssetImageInstance.Center + (Vector2)m_globalCenter.position, MOVING_SPEED);
				deltaAssetImage =
					Vector2.Distance(CurrentWorkData.AssetImageInstance.transform.position, -CurrentWorkData.AssetImageInstance.Center + (Vector2)m_globalCenter.position);
			}
			if(deltaPhotograph > 0.01f) {
				m_picturePhotographer.transform.position = Vector2.Lerp(m_picturePhotographer.transform.position, m_globalCenter.position, MOVING_SPEED);
				deltaPhotograph = Vector2.Distance(m_picturePhotographer.transform.position, m_globalCenter.position);
			}
			await Awaiters.NextFrame;
			if(!isActiveAndEnabled) return;
		}
	}

	private async Task MoveBottom() {
		// ignoreLayout stops the layout group from repositioning the panel while it moves.
		m_bottomUI.ignoreLayout = true;
		RectTransform bottomRect = (RectTransform) m_bottomUI.transform;
		var startMovePosition = bottomRect.anchoredPosition;
		// The target lies below the content by the content height plus the panel's own height plus
		// 200.
		Vector2 targetMovePosition = new Vector2(startMovePosition.x, -m_allContent.rect.height - bottomRect.sizeDelta.y - 200);
		var endTime = Time.timeSinceLevelLoad + UI_MOVING_TIME;
		while(endTime > Time.timeSinceLevelLoad) {
			// Progress rises linearly from 0 to 1 over UI_MOVING_TIME.
			var progress = 1f - (endTime - Time.timeSinceLevelLoad) / UI_MOVING_TIME;
			bottomRect.anchoredPosition = Vector2.Lerp(startMovePosition, targetMovePosition, progress);
			await Awaiters.NextFrame;
			if(!isActiveAndEnabled) return;
		}
		// Snaps to the target, since the last frame of the loop can stop short of it.
		bottomRect.anchoredPosition = targetMovePosition;
	}

}
