/*
 * Builds the list of images for one scrolling catalogue tab and hands it to a PairManager, which
 * lays the images out two per row. Awake gives the PairManager its top and bottom markers and the
 * tab type, then subscribes to DataManager's image-update event; Start does the first build.
 * UpdateList fetches the image infos for the tab type, filters and orders them by saved-work
 * state, then moves popular entries to the front for every type except Popular. The list is built
 * again when images update, and on enable if the hide-completed setting has changed since the last
 * build.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ModelsScroll : MonoBehaviour
{
	#region Fields

	#region Main links

	[Header("Main links")] [SerializeField]
	private ScrollRect m_scroll;

	[SerializeField] private Transform m_top;
	[SerializeField] private Transform m_bottom;

	[SerializeField] private PairManager m_pairManager;

	[SerializeField] private ModelUI m_firstModelUi;

	private ModelUI[] m_models;

	#endregion

	/// <summary>
	/// Chooses which filter UpdateList applies; the value is also passed to PairManager, which
	/// hands it on to each ModelUI.
	/// </summary>
	public enum Types : byte
	{
		None = 0,
		New = 1,
		Popular = 2,
		MyWorks = 3,
		InProgress = 4
	}

	[SerializeField] private Types m_type = Types.New;
	
	/// <summary>
	/// Snapshot of AppData.HideCompleted taken in Awake and refreshed in OnEnable, so a re-enabled
	/// tab rebuilds only when that setting changed in the meantime.
	/// </summary>
	private bool m_lastHideCompleted;
	
	#endregion
	
	#region Unity functions
	
	private void Awake()
	{
		m_lastHideCompleted = AppData.HideCompleted;

		m_firstModelUi.gameObject.SetActive(false);
		m_pairManager.InitManager(m_top, m_bottom, m_type);

		DataManager.Instance.OnImagesUpdated += DataManagerOnImagesUpdated;
	}

	private void OnDestroy()
	{
		// Removes the handler added in Awake so the event no longer calls into this destroyed
		// component.
		DataManager.Instance.OnImagesUpdated -= DataManagerOnImagesUpdated;
	}

	private async void DataManagerOnImagesUpdated()
	{
		// An inactive tab skips this update and rebuilds later only if HideCompleted changed, so
		// until then it keeps its older list.
		if (!isActiveAndEnabled)
			return;

		// Input stays blocked for the whole rebuild; the outer finally turns it back on even if
		// UpdateList throws.
		SceneTools.DisableEventSystem();
		try
		{
			// The white overlay, held for 700 ms after the build, is used only when the first page
			// is showing and no window is open; otherwise the list is rebuilt without it.
			if (PageTabToggle.LastPage == 0 && WindowsManager.Instance.Windows.Count == 0)
			{
				await SceneTools.WhiteShow();

				try
				{
					await UpdateList();
					await Task.Delay(700);
				}
				finally
				{
					await SceneTools.WhiteHide();
				}
			}
			else
				await UpdateList();
		}
		finally
		{
			SceneTools.EnableEventSystem();
		}
	}

	private async void Start()
	{
		await UpdateList();
	}

	private void OnEnable()
	{
		if (m_lastHideCompleted == AppData.HideCompleted)
			return;
		m_lastHideCompleted = AppData.HideCompleted;

		// Not awaited, so OnEnable returns before the new list is in place.
		UpdateList();
	}

	public async Task UpdateList()
	{
		ImagesInfo infos = await DataManager.Instance.SampleInfosAsync(m_type);

		var images = new List<ImageInfo>();
		switch (m_type)
		{
			// New keeps images with no save or an unfinished save, so finished works drop out.
			case Types.New:
				foreach (var image in infos.images)
				{
					var saveOfImageId = MainManager.Instance.SavedWorksList.SaveOfImageId(image.Key);
					if (saveOfImageId == null || !saveOfImageId.Completed)
						images.Add(image);
				}
				break;

			// MyWorks collects completed alternatives into popList, and collects completed
			// populars, unfinished tutorials and then every saved image into popListHard. The
			// remaining popList entries (minus tutorials) come first, then popListHard in that
			// order; only keys found in infos.images are added.
			case Types.MyWorks:
				var popList = new List<string>();
				var popListHard = new List<string>();
				Debug.Log("--Date");
				foreach (var pop in infos.alternatives)
				{
					var saveOfImageId = MainManager.Instance.SavedWorksList.SaveOfImageId(pop);
					if (saveOfImageId != null && saveOfImageId.Completed)
						popList.Add(pop);
				}
				foreach (var pop in infos.popular)
				{
					var saveOfImageId = MainManager.Instance.SavedWorksList.SaveOfImageId(pop);
					if (saveOfImageId != null && saveOfImageId.Completed)
						popListHard.Add(pop);
				}
				foreach (var image in infos.images)
				{
					var isTutorial = image.Key.Contains("tutorial");
					var saveOfImageId = MainManager.Instance.SavedWorksList.SaveOfImageId(image.Key);

					if (saveOfImageId != null && saveOfImageId.Completed)
					{
						// Each completed image removes one matching key from popList.
						var popId = popList.FindIndex(obj => obj.Equals(image.Key));
						if (popId >= 0)
							popList.RemoveAt(popId);
					}
					else if (isTutorial)
						popListHard.Add(image.Key);
				}
				foreach (var image in infos.images)
				{
					var saveOfImageId = MainManager.Instance.SavedWorksList.SaveOfImageId(image.Key);
					if (saveOfImageId != null)
						popListHard.Add(image.Key);
				}

				foreach (var pop in popList)
				{
					var image = infos.images.Find(obj => obj.Key.Equals(pop));
					if (image != null && !image.Key.Contains("tutorial"))
						images.Add(image);
				}

				foreach (var pop in popListHard)
				{
					var image = infos.images.Find(obj => obj.Key.Equals(pop));
					if (image != null)
						images.Add(image);
				}
				break;

			// InProgress keeps images that have a save that is not completed.
			case Types.InProgress:
				foreach (var image in infos.images)
				{
					var saveOfImageId = MainManager.Instance.SavedWorksList.SaveOfImageId(image.Key);
					if (saveOfImageId != null && !saveOfImageId.Completed)
						images.Add(image);
				}
				break;

			case Types.Popular:
			default:
				// The infos.images list object itself is used, not a filtered copy.
				images = infos.images;
				break;
		}

		// For every type but Popular, each popular key is moved out of the list and its
		// infos.images entry is put at index 0, even if the filter had left it out. Because each
		// goes to the front, populars end up in reverse order: popular [A, B] gives [B, A, ...].
		if (m_type != Types.Popular)
		{
			foreach (var popular in infos.popular)
			{
				var id = images.FindIndex(a => a.Key.Equals(popular));
				if (id >= 0)
					images.RemoveAt(id);
				id = infos.images.FindIndex(a => a.Key.Equals(popular));
				if (id >= 0)
					images.Insert(0, infos.images[id]);
			}
		}
		await m_pairManager.InitImages(images);
	}
	#endregion

	/// <summary>
	/// Sets the ScrollRect position (1 is the top, 0 the bottom), then calls OnScroll so the pool
	/// of rows is recycled for the new position at once.
	/// </summary>
	public void OnToggle(float value)
	{
		m_scroll.verticalNormalizedPosition = value;
		m_pairManager.OnScroll(Vector2.zero);
	}
}
