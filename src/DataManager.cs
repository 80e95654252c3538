using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.UI.Extensions;

using Serialization;

public class DataManager : MonoBehaviour
{
	public event Action OnImagesUpdated;
		
	private bool m_loadingImagesList;
	private bool m_loadingLocalImagesList;

	[SerializeField] private ServerConnector m_serverConnector;
	private ImagesInfo m_imagesInfo;
	private ApiUrlInfo m_apiUrlInfo;
	private AccessImages m_accessImages;
	private VersionsInfo m_versionsInfo;
	private List<string> m_savingFiles = new List<string>();

	public Material gradientMaterial;
	public Material solidMaterial;

	private void Awake()
	{
		Instance = this;
	}

	public static DataManager Instance { get; private set; }

	public async Task Init()
	{
		m_versionsInfo = new VersionsInfo();
		await GetImages(true, true);
		await UpdateAccesses(false);
	}

	public async Task<ImagesInfo> GetImages(bool server, bool isUpdateVersion = true)
	{
		var isUpdated = false;

		if (server && isUpdateVersion)
		{
			isUpdated = await UpdateVersions() && IsNeedUpdateImages;
		}

		server = server && IsNeedUpdateImages;

		if (server && GameConfig.Instance.ServerEnable)
		{
			await GetImagesFromServer(); // сначала получаем информацию об актуальных изображениях

			if (m_imagesInfo != null && m_imagesInfo.Images.Count > 0)
			{
				m_imagesInfo.Sort();
				InsertEmbedImages(m_imagesInfo.Images.First().Value.ModifyTime + 1);

				await Serializer.SaveToFileAsync(AppPathsConfig.DownloadsPath + AppPathsConfig.ImagesFile, m_imagesInfo);

				if (AppData.VersionImages < m_versionsInfo.Images)
					AppData.VersionImages = m_versionsInfo.Images;
			}
		}
		
		if (m_imagesInfo == null || m_imagesInfo.Images.Count == 0)
		{
			await new WaitUntil(() => !m_loadingLocalImagesList);

			m_loadingLocalImagesList = true;
			m_imagesInfo = await GetImagesFromLocal();
			m_loadingLocalImagesList = false;
		}
		

		if (server && !GameConfig.Instance.ServerEnable)
			await Serializer.SaveToFileAsync(AppPathsConfig.DownloadsPath + AppPathsConfig.ImagesFile, m_imagesInfo);

		if (m_imagesInfo?.Images == null || m_imagesInfo.Images.Count < GameConfig.Instance.EmbedIds.Count)
		{
			m_imagesInfo = new ImagesInfo();
			InsertEmbedImages();
			await Serializer.SaveToFileAsync(AppPathsConfig.DownloadsPath + AppPathsConfig.ImagesFile, m_imagesInfo);
		}

		if(isUpdated)
			OnImagesUpdated.SafeInvoke();

		return m_imagesInfo;
	}

	private void InsertEmbedImages(long lastTimestamp = 0)
	{
		var embedImagesTimestamps = AppData.EmbedImagesTimestamps;

		var isUpdatedTimestamps = false;

		foreach (var info in GameConfig.Instance.EmbedIds)
		{
			if (!embedImagesTimestamps.ContainsKey(info.Key))
			{
				embedImagesTimestamps.Add(info.Key, lastTimestamp++);
				isUpdatedTimestamps = true;
			}

			if (m_imagesInfo.Images.ContainsKey(info.Key)) {
				
				m_imagesInfo.Images[info.Key].ModifyTime = embedImagesTimestamps[info.Key];
				m_imagesInfo.Images[info.Key].IsFullscreen = info.IsFullscreen;
				
			} else {
				
				m_imagesInfo.Images.Add(info.Key, new ImageInfo(info.Key, embedImagesTimestamps[info.Key], AccessStatus.Free, info.IsFullscreen));
			}
		}

		m_imagesInfo.Sort();

		if (isUpdatedTimestamps)
		{
			AppData.EmbedImagesTimestamps = embedImagesTimestamps;
		}
	}

	private static async Task<bool> ExistsEmbedded(string fileName)
	{
		fileName = AppPathsConfig.StreamingAssetsPath + fileName;
		var www = new WWW(fileName);

		await www;

		var result = string.IsNullOrEmpty(www.error);
		www.Dispose();

		return result;
	}

	private bool ExistsDownloadedFile(string fileName)
	{
		var filePath = AppPathsConfig.DownloadsPath + fileName;
		return File.Exists(filePath);
	}

	private async Task<byte[]> ReadAllBytesAsync(string path)
	{
		return File.Exists(path) ? await Task.Run(() => File.ReadAllBytes(path)) : null;
	}

	public void CreateUser(string uid, Action<string> handler)
	{
	}

	/// <summary>
	/// Обновляет информацию о воложениях
	/// </summary>
	/// <param name="force">Вынуждает пересчитать изображения, даже если есть доступ к серверу</param>
	public async Task UpdateAccesses(bool force = true)
	{
		if (force)
		{
			m_accessImages.Apply(m_imagesInfo);
		}
		else
		{
			var filename = AppPathsConfig.AccessesFile;

			var accesses = await SearchForLocalFile<AccessImages>(filename);
			if (accesses != null)
			{
				m_accessImages = accesses;
				m_accessImages.Apply(m_imagesInfo);
			}
			else
				m_accessImages = new AccessImages();
		}
	}

	/// <summary>
	/// Обновляет версии с сервера
	/// </summary>
	private async Task<bool> UpdateVersions()
	{
		var versionsInfo = await m_serverConnector.GetVersions();
		if (versionsInfo == null)
			return false;

		m_versionsInfo.UpdateInfo(versionsInfo);

		return true;
	}

	/// <summary>
	/// Позволяет пользоваться изображением (локально)
	/// </summary>
	public void SetAccessFree(string id)
	{
		m_accessImages.Add(id);
		Serializer.SaveToFile(AppPathsConfig.DownloadsPath + AppPathsConfig.AccessesFile, m_accessImages);
	}

	public async void SetAccessFree(List<string> ids)
	{
		m_accessImages.Add(ids);
		Serializer.SaveToFile(AppPathsConfig.DownloadsPath + AppPathsConfig.AccessesFile, m_accessImages);

		//Перезаргужаем доступы
		await UpdateAccesses(true);
	}

	private async Task<ImagesInfo> GetImagesFromLocal()
	{
		return await SearchForLocalFile<ImagesInfo>(AppPathsConfig.ImagesFile);
	}

	private async Task<byte[]> CheckDownloadedBytes(string fileName)
	{
		var filePath = AppPathsConfig.DownloadsPath + fileName;
		return await ReadAllBytesAsync(filePath);
	}

	private async Task<byte[]> CheckEmbeddedBytes(string fileName)
	{
		var filePath = AppPathsConfig.StreamingAssetsPath + fileName;
		byte[] data = null;

		var www = new WWW(filePath);
		await www;
		if (string.IsNullOrEmpty(www.error))
			data = www.bytes;
		www.Dispose();

		return data;
	}

	private async Task<byte[]> SearchForLocalBytes(string fileName)
	{
		if (ExistsDownloadedFile(fileName))
		{
			return await CheckDownloadedBytes(fileName);
		}

		return await CheckEmbeddedBytes(fileName);
	}

	private async Task<T> CheckDownloadedFileAsync<T>(string fileName)
	{
		var data = await CheckDownloadedBytes(fileName);

		if (data == null || data.Length == 0)
		{
			return default(T);
		}

		return await Serializer.LoadFromStreamAsync<T>(new MemoryStream(data));
	}

	private async Task<T> SearchForLocalFile<T>(string fileName)
	{
		var data = await SearchForLocalBytes(fileName);

		if (data == null || data.Length == 0)
		{
			return default(T);
		}

		return await Serializer.LoadFromStreamAsync<T>(new MemoryStream(data));
	}

	private async Task<T> SearchForLocalFileWithBinaryReader<T>(string fileName)
	{
		var data = await SearchForLocalBytes(fileName);

		if ( data == null || data.Length == 0)
		{
			return default(T);
		}

		var result = default(T);
		using (var stream = new MemoryStream(data))
		{
			var formatter = new BinaryFormatter { Binder = new NumbersModelBinder() };
			result = (T) formatter.Deserialize(stream);

			stream.Close();
		}

		return result;
	}

	private async Task<AssetBundle> SearchForLocalAssetBundle(string fileName)
	{
		if (ExistsDownloadedFile(fileName))
		{
			var filePath = AppPathsConfig.DownloadsPath + fileName;

			return await AssetBundle.LoadFromFileAsync(filePath);
		}

		if (await ExistsEmbedded(fileName))
		{
			var filePath = AppPathsConfig.StreamingAssetsPath + fileName;
			return await AssetBundle.LoadFromFileAsync(filePath);
		}

		return null;
	}

	private async Task GetImagesFromServer()
	{
		if (m_loadingImagesList)
		{
			await new WaitUntil(() => !m_loadingImagesList);
		}
		else
		{
			m_loadingImagesList = true;
			m_imagesInfo = await m_serverConnector.GetImagesList();
			m_loadingImagesList = false;
		}
	}

	/// <summary>
	/// Удаляет данные о вложении и очищает кэш сохраненных работ
	/// </summary>
	public async Task ClearAllAndLoadNew()
	{
		foreach (var ii in m_imagesInfo.Images)
		{
			DeleteImageSVGCash(ii.Value);
		}
		MainManager.Instance.SavedWorksList.DeleteAll();

		File.Delete(AppPathsConfig.DownloadsPath + AppPathsConfig.ImagesFile);
		File.Delete(AppPathsConfig.DownloadsPath + AppPathsConfig.AccessesFile);
		AppData.VersionImages = 0;
		m_imagesInfo = null;
		await GetImages(true, true);
	}

	/// <summary>
	/// Удаляет кэш вложений
	/// </summary>
	public void DeleteImageSVGCash(ImageInfo ii)
	{
		var basePath = AppPathsConfig.DownloadsPath + ii.Key;
		File.Delete(basePath + NUMBERS_EXT);
		File.Delete(basePath + PREVIEW_EXT);
		File.Delete(basePath + SCREENSHOT_EXT);
		string extension = string.Empty;
		#if UNITY_ANDROID || UNITY_EDITOR
		extension = ".android";
		#endif
		File.Delete(basePath + extension + CONFIG_EXT);
	}
	private const string CONFIG_EXT = ".asc";
	private const string PREVIEW_EXT = ".asi";
	private const string SCREENSHOT_EXT = ".asi1";
	private const string NUMBERS_EXT = ".asn";

	/// <summary>
	/// Numbers model files come from the server, so they may name only the types a NumbersModel is
	/// made of.
	/// </summary>
	private sealed class NumbersModelBinder : SerializationBinder
	{
		private static readonly Type[] Allowed =
		{
			typeof(NumbersModel), typeof(NumbersModel.NumberModel), typeof(Dictionary<int, NumbersModel.NumberModel>),
			typeof(KeyValuePair<int, NumbersModel.NumberModel>), typeof(KeyValuePair<int, NumbersModel.NumberModel>[]),
			EqualityComparer<int>.Default.GetType()
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			var type = Type.GetType(typeName + ", " + assemblyName);
			if (Array.IndexOf(Allowed, type) < 0) throw new SerializationException("not a numbers model type: " + typeName);
			return type;
		}
	}

	/// <summary>
	/// The published pictures, newest first; the library tabs leave out completed ones while
	/// HideCompleted is set.
	/// </summary>
	public async Task<ImagesInfo> SampleInfosAsync(ModelsScroll.Types type)
	{
		var catalogue = await GetImages(false);
		var hideCompleted = AppData.HideCompleted && (type == ModelsScroll.Types.New || type == ModelsScroll.Types.Popular);
		return new ImagesInfo
		{
			images = catalogue.Images.Values
				.Where(image => image.IsPublished && !(hideCompleted && (MainManager.Instance.SavedWorksList.SaveOfImageId(image.Key)?.Completed ?? false)))
				.OrderByDescending(image => image.ModifyTime).ToList(),
			popular = catalogue.popular,
			alternatives = catalogue.alternatives
		};
	}

	public ImageInfo GetImageInfo(string imageId)
	{
		return m_imagesInfo.Images.ContainsKey(imageId) ? m_imagesInfo.Images[imageId] : null;
	}

	public static async Task<bool> ExistsImagePreview(ImageInfo imageInfo)
	{
		var fileName = imageInfo.Key + PREVIEW_EXT;

		return File.Exists(AppPathsConfig.DownloadsPath + fileName) || await ExistsEmbedded(fileName);
	}

	/// <summary>
	/// Асинхронная функция получает байты превью изображения
	/// </summary>
	public async Task<byte[]> GetImagePreviewBytes(string imageId, string previewUrl)
	{	
		var fileName = imageId + PREVIEW_EXT;
		
		byte[] data = null;
		
		if (ExistsDownloadedFile(fileName))
		{
			data = await CheckDownloadedBytes(fileName);
		}
		else
		{
			data = await CheckEmbeddedBytes(fileName);
			
			if (data != null && data.Length > 0)
			{
				data = CLZF2.Decompress(data);

				await SaveToLocalBytes(AppPathsConfig.DownloadsPath + fileName, data);
			}
		}

		if (data == null || data.Length == 0)
		{
			data = await m_serverConnector.GetRawBytes(previewUrl);

			if (data != null && data.Length > 0)
			{
				data = CLZF2.Decompress(data);

				await SaveToLocalBytes(AppPathsConfig.DownloadsPath + fileName, data);
			}
			
		}

		return data;
	}

	public async Task<byte[]> GetScreenshotBytes(string imageId)
	{
		var fileName = imageId + SCREENSHOT_EXT;
		return await SearchForLocalBytes(fileName);
	}

	public async Task<bool> SaveImagePreview(string imageId, Texture2D texture)
	{
		var filename = AppPathsConfig.DownloadsPath + imageId + SCREENSHOT_EXT;
		var rawData = texture.GetRawTextureData();

		var task = Task.Run(() => { File.WriteAllBytes(filename, rawData); });

		await new WaitUntil(() => task.IsCompleted); //Дожидаемся записи

		return File.Exists(filename);
	}

	/// <summary>
	/// Асинхронная функция получает AssetBundle изображния (векторное)
	/// </summary>
	public async Task<AssetBundle> GetAssetImage(string imageId, string bundleUrl)
	{
		var extension = string.Empty;
#if UNITY_ANDROID || UNITY_EDITOR
		extension = ".android";
#endif
		var filename = imageId + extension + CONFIG_EXT;

		AssetBundle image = await SearchForLocalAssetBundle(filename);
		if (image == null)
		{
			var data = await m_serverConnector.GetRawBytes(bundleUrl);

			if (data != null && data.Length > 0)
			{
				await SaveToLocalBytes(AppPathsConfig.DownloadsPath + filename, data);
				var request = AssetBundle.LoadFromMemoryAsync(data);
				await request;
				image = request.assetBundle;
				data = null;
			}
		}

		return image;
	}

	public async Task<NumbersModel> GetNumberModel(string imageId, string remoteName)
	{
		var fileName = imageId + NUMBERS_EXT;

		var result = await SearchForLocalFileWithBinaryReader<NumbersModel>(fileName);

		if (result == null)
		{
			var data = await m_serverConnector.GetRawBytes(remoteName);

			if (data != null && data.Length > 0)
			{
				await SaveToLocalBytes(AppPathsConfig.DownloadsPath + fileName, data);

				using (var stream = new MemoryStream(data))
				{
					var formatter = new BinaryFormatter { Binder = new NumbersModelBinder() };
					result = (NumbersModel) formatter.Deserialize(stream);
				}

				data = null;
			}
		}
		
		return result;
	}

	public async Task PreloadAssetImage(string imageId, string remoteName)
	{
		var extension = string.Empty;
#if UNITY_ANDROID || UNITY_EDITOR
		extension = ".android";
#endif
		var fileName = imageId + extension + CONFIG_EXT;

		await PreloadFile(fileName, remoteName);
	}

	public async Task PreloadNumberModel(string imageId, string remoteName)
	{
		var fileName = imageId + NUMBERS_EXT;

		await PreloadFile(fileName, remoteName);
	}

    private async Task PreloadFile(string filename, string remoteName)
    {
        if (!ExistsDownloadedFile(filename))
		{
			var data = (await ExistsEmbedded(filename)) ? null : await m_serverConnector.GetRawBytes(remoteName);

			if (data != null && data.Length > 0)
			{
				await SaveToLocalBytes(AppPathsConfig.DownloadsPath + filename, data);
			}
		}
	}

	public async Task<LockitInfo> GetLockit(bool isServer)
	{
		var lockitInfo = default(LockitInfo);

		isServer &= IsNeedUpdateLocalization;

		if (isServer && GameConfig.Instance.ServerEnable)
		{
			lockitInfo = await m_serverConnector.GetLockit();
		}

		if (lockitInfo == null)
		{
			lockitInfo = await SearchForLocalFile<LockitInfo>(AppPathsConfig.LockitFile);
		}

		return lockitInfo;
	}

	public async Task<ApiUrlInfo> GetHosts(float time = -1)
	{
		if (m_apiUrlInfo != null)
			return m_apiUrlInfo;

		string fileName = AppPathsConfig.DownloadsPath + AppPathsConfig.ApiUrlInfoFile;

		m_apiUrlInfo = await CheckDownloadedFileAsync<ApiUrlInfo>(AppPathsConfig.ApiUrlInfoFile);
		if (m_apiUrlInfo != null)
			return m_apiUrlInfo;

		m_apiUrlInfo = await m_serverConnector.GetApiUrlInfo();
		if (m_apiUrlInfo != null)
		{
            Serializer.SaveToFile(fileName, m_apiUrlInfo);
		}
		
		return m_apiUrlInfo;
	}

	public bool IsNeedUpdateLocalization => m_versionsInfo.IsUpdated && VersionLocalization > AppData.VersionLocalization;
	public int VersionLocalization => m_versionsInfo?.Localization ?? -1;

	public bool IsNeedUpdateImages => m_versionsInfo.IsUpdated && VersionImages > AppData.VersionImages;
	public int VersionImages => m_versionsInfo?.Images ?? -1;

	private async Task SaveToLocalBytes(string fileName, byte[] data)
	{
		if (m_savingFiles.Contains(fileName))
			await Awaiters.Until(() => !m_savingFiles.Contains(fileName));
		else
		{
            var isWriting = true;
			m_savingFiles.Add(fileName);
			
			for (var tries = 0; isWriting && tries < 10; tries++)
			{
                bool act()
                {
					if (File.Exists(fileName))
					{
						File.Delete(fileName);
					}
					File.WriteAllBytes(fileName, data);

					if (!File.Exists(fileName)) return false;

					var file = new FileInfo(fileName);
					return file.Length == data.Length;
				}

                var task = Task.Run(act);

				await Awaiters.Until(() => task.IsCompleted);

                isWriting = task.IsCanceled || task.IsFaulted || !(await task);
			}

            m_savingFiles.Remove(fileName);
		}
	}
}
