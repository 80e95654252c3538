/*
 * Fetches server files by trying a list of hosts in order until one responds. The public methods
 * go through ChooseHostAndRequestForJson or ChooseHostAndRequestForWWW, which append the file name
 * to each host and pass each URL to ChooseHostAndRequestForWWW_Native. On the JSON path a
 * predicate also skips any host whose text does not parse. Last-Modified lookups use
 * UnityWebRequest against the configured host alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;

public class ServerConnector : MonoBehaviour
{
    /// <summary>
    /// Timeout 0 leaves the UnityWebRequest without a time limit.
    /// </summary>
    public async Task<DateTime?> GetLastModifiedImageList()
    {
        string imageListFile = "images";
        return await ChooseHostAndGetLastModified(imageListFile, 0);
    }

    public async Task<Dictionary<string, object>> GetVersions()
    {
        // A positive limit lets fallback hosts answer too, and a root that is not an object yields
        // null.
        return await ChooseHostAndRequestForJson(AppPathsConfig.VersionsServer, 4.0f) as Dictionary<string, object>;
    }

    public async Task<ImagesInfo> GetImagesList()
    {
        string imageListFile = "images";

        ImagesInfo imageList = null;
        object ret = null;
        // The result is null when offline or when no host returns JSON; a JSON reply without
        // usable entries still gives an empty ImagesInfo.
        if (InternetConnection.IsAvailable)
        {
            ret = await ChooseHostAndRequestForJson(imageListFile, 4.0f);

            if (ret != null)
            {
                imageList = new ImagesInfo();

                Dictionary<string, object> json = ret as Dictionary<string, object>;
                // The popular and alternatives lists are read from the root before it is swapped
                // for the images map.
                if (json?.GetValueOrDefault("popular") is List<object> popular)
                    imageList.popular = popular.ConvertAll(key => key.ToString());
                if (json?.GetValueOrDefault("alternatives") is List<object> alternatives)
                    imageList.alternatives = alternatives.ConvertAll(key => key.ToString());
                // Without an images key the root itself is walked as the map, where list entries
                // such as popular fail the dictionary cast and are skipped; an images value that
                // is not an object leaves nothing to add.
                if (json != null && json.ContainsKey("images"))
                {
                    json = json["images"] as Dictionary<string, object>;
                }

                if (json != null)
                {
                    foreach (KeyValuePair<string, object> img in json)
                    {
                        Dictionary<string, object> imageInfo = img.Value as Dictionary<string, object>;
                        if (imageInfo != null && imageInfo.ContainsKey("key"))
                        {
                            imageList.Add(new ImageInfo(imageInfo));
                        }
                    }
                }
            }
        }
        return imageList;
    }

    public async Task<byte[]> GetRawBytes(string fileName)
    {
        // The result is null when every host fails or runs past ten seconds.
        WWW www = await ChooseHostAndRequestForWWW(fileName, 10f);
        var bytes = www?.bytes;
        www?.Dispose();
        return bytes;
    }

    public async Task<LockitInfo> GetLockit()
    {
        WWW www = await ChooseHostAndRequestForWWW(AppPathsConfig.LockitServerFile, 5.0f);

        if (www == null)
        {
            return null;
        }
        try
        {
            string text = www.text;
            // One leading character is dropped unless the text opens with '{'; empty text throws
            // on the index, which the catch turns into null.
            if (text[0] != '{')
            {
                text = text.Remove(0, 1);
            }
            return new LockitInfo(text);
        }
        catch (Exception e)
        {
            DDebug.Log($"lockit not on server: error\n{e}");
            return null;
        }
        finally
        {
            // This runs on success and on failure, so the request is always released.
            www.Dispose();
        }
    }

    public async Task<ApiUrlInfo> GetApiUrlInfo(float time = -1)
    {
        var apiUrlInfo = await ChooseHostAndRequestForJson(AppPathsConfig.ApiUrlInfoServer, time);
        if (apiUrlInfo == null)
        {
            return null;
        }

        var ret = new ApiUrlInfo();
        // A JSON array root reaches Init as null.
        ret.Init(apiUrlInfo as Dictionary<string, object>);
        return ret;
    }

    private bool IsJsonPredicate(WWW www)
    {
        return Json.Deserialize(JsonText(www)) != null;
    }

    /// <summary>
    /// One leading character is dropped when the text starts with neither '{' nor '['; for example
    /// "x{}" becomes "{}", and empty text comes back unchanged.
    /// </summary>
    private static string JsonText(WWW www)
    {
        string text = www.text;
        if (text.Length > 0 && text[0] != '{' && text[0] != '[')
        {
            text = text.Remove(0, 1);
        }
        return text;
    }

    private async Task<List<string>> GetServerList(bool mainHost)
    {
        List<string> result = new List<string>
        {
            AppPathsConfig.Host,
        };

        if (!mainHost)
        {
            ApiUrlInfo apiUrlInfo = await DataManager.Instance.GetHosts(7f);
            if (apiUrlInfo?.DataUrls != null)
            {
                // Для того, чтобы основной сервер из конфига не повторялся из GetApiUrlInfo
                apiUrlInfo.DataUrls.RemoveAll(str => AppPathsConfig.Host.Contains(str));
                result.AddRange(apiUrlInfo.DataUrls);
            }
        }

        return result;
    }

    private async Task<DateTime?> ChooseHostAndGetLastModified(string targetFile, int timeout = 0)
    {
        // Hosts are tried in order; a failed request or an unparseable header moves on to the
        // next, and null means none gave a date.
        string[] servers = (await GetServerList(true)).ToArray();

        for (int i = 0; i < servers.Length; i++)
        {
            string url = servers[i] + targetFile;
            using (UnityWebRequest uwr = UnityWebRequest.Get(url))
            {
                uwr.timeout = timeout;
                await uwr.SendWebRequest();

                if (!uwr.isHttpError && !uwr.isNetworkError)
                {
                    string dateStr = uwr.GetResponseHeader("Last-Modified");
                    DateTime dateModified;
                    if (DateTime.TryParse(dateStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateModified))
                    {
                        return dateModified.ToUniversalTime();
                    }
                }
            }
        }

        return null;
    }

    private async Task<object> ChooseHostAndRequestForJson(string targetFile, float time = -1)
    {
        // The body is parsed once by the predicate and again below.
        var www = await ChooseHostAndRequestForWWW(targetFile, time, IsJsonPredicate);
        if (www == null)
        {
            return null;
        }

        object deserialize = Json.Deserialize(JsonText(www));
        www.Dispose();

        return deserialize;
    }

    private async Task<WWW> ChooseHostAndRequestForWWW(string targetFile, float time = -1, Predicate<WWW> predicate = null)
    {
        // A negative time asks only the configured host; any other value also tries the fallback
        // hosts, whose list is asked of the configured host alone.
        var servers = (await GetServerList(time < 0)).ToArray();
        for (var i = 0; i < servers.Length; i++)
        {
            // Rejected or failed requests are disposed before the next host is tried, so only the
            // returned one stays open.
            WWW www = await ChooseHostAndRequestForWWW_Native(servers[i] + targetFile, time);

            if (www == null || predicate != null && !predicate(www))
            {
                www?.Dispose();
                continue;
            }
            return www;
        }
        return null;
    }

    private async Task<WWW> ChooseHostAndRequestForWWW_Native(string url, float timeout = -1)
    {
        WWW www = new WWW(url);
        // A positive timeout is counted down by Time.deltaTime on each poll, so the limit follows
        // scaled game time; otherwise it waits for completion with no limit.
        if (timeout > 0)
        {
            while (timeout > 0 && !www.isDone)
            {
                timeout -= Time.deltaTime;
                await Task.Delay(1);
            }
        }
        else
        {
            await www;
        }
        // A request still running when the budget ends, or one reporting an error, is disposed and
        // reported as null.
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            return null;
        }
        return www;
    }
}
