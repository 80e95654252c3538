using System;
using System.Collections.Generic;

[Serializable]
public class ApiUrlInfo
{
    public List<string> DataUrls;

    /// <summary>
    /// Reads the server list answer, {"data": [host, ...]}.
    /// </summary>
    public void Init(Dictionary<string, object> dict)
    {
        DataUrls = (dict?.GetValueOrDefault("data") as List<object>)?.ConvertAll(url => url.ToString());
    }
}
