/*
 * Lets a tester in test-images mode report a content problem with the current image to an issue
 * tracker. A press held longer than 1.5 seconds makes OnGUI show a comment box, where Send or
 * Cancel can be pressed. Send takes a photo, creates an issue by JSON POST and reads its key,
 * uploads the photo as a JPEG attachment to that issue, and then posts the comment only if one was
 * typed. The pointer handlers, OnGUI and Send share the press time, the waiting flag and the
 * comment text. Each request checks its result, and any failure shows a dialog and ends the whole
 * sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SendJiraImage : MonoBehaviour
{
    /// <summary>
    /// JsonUtility serializes this to the issue-creation body, nesting project id, issue type id
    /// and summary under "fields".
    /// </summary>
    [System.Serializable]
    public class JiraIssue
    {
        [System.Serializable]
        public class Fields
        {
            [System.Serializable]
            public class NamedField
            {
                public string name;
            }

            [System.Serializable]
            public class IdField
            {
                public string id;
            }

            public IdField project = new IdField();
            public IdField issuetype = new IdField();
            public string summary = string.Empty;
        }

        [System.Serializable]
        public class Comment
        {
            [System.Serializable]
            public class Body
            {
                public Content[] content;
                public string type = "doc";
                public int version = 1;
            }

            public string body;
        }

        [System.Serializable]
        public class Content
        {
            public Content(string tp, string txt)
            {
                type = tp;
                text = txt;
            }
            public Content(string tp, Content[] cnt)
            {
                type = tp;
            }
            public string type;
            public string text;
        }

        public Fields fields = new Fields();
    }

    /// <summary>
    /// Only key is read, and it goes into the attachment and comment URLs.
    /// </summary>
    [System.Serializable]
    public class IssueResponse
    {
        public string id;
        public string key;
        public string self;
    }

    /// <summary>
    /// Set by a long press and read by OnGUI to show the comment box; Send and Cancel clear it.
    /// </summary>
    bool m_waitingComment;

    [SerializeField] PicturePhotographer m_photographer = default;
    [SerializeField] GameObject m_icon = default;

    /// <summary>
    /// int.MaxValue means no press is in progress, so a release without a matching press can never
    /// pass the 1.5 second check.
    /// </summary>
    float m_downTime = int.MaxValue;
    string m_issueComment = string.Empty;

    public void OnPointerDownHandler()
    {
        if (!GameConfig.Instance.IsTestImages) return;

        // Time.timeSinceLevelLoad restarts at each level load, so a press only counts within one
        // level.
        m_downTime = Time.timeSinceLevelLoad;
        WrapperPlugins.PlayVibroWrong();
    }

    public void OnPointerUpHandler()
    {
        if (!GameConfig.Instance.IsTestImages) return;

        // For example, pressed at 10.0 and released at 11.8: 11.8 > 11.5, so the comment box
        // opens, while a release at 11.2 does not.
        if (Time.timeSinceLevelLoad > m_downTime + 1.5f)
        {
            // Starts each report with an empty comment.
            m_issueComment = string.Empty;
            m_waitingComment = true;
        }
        m_downTime = int.MaxValue;
    }

    void Awake()
    {
        // Outside test-images mode the object and its icon are turned off.
        gameObject.SetActive(GameConfig.Instance.IsTestImages);
        m_icon.SetActive(GameConfig.Instance.IsTestImages);
    }

    void OnGUI()
    {
        if (!GameConfig.Instance.IsTestImages) return;

        // Sizes scale with screen height, e.g. 1920 * 0.02 = 38.4, truncated to 38; this changes
        // the shared skin, not a copy.
        GUI.skin.textField.fontSize = (int)(Screen.height * 0.02f);
        GUI.skin.button.fontSize = (int)(Screen.height * 0.02f);

        if (m_waitingComment)
        {
            // GUI.TextField returns the edited text every frame and caps it at 25 characters.
            m_issueComment = GUI.TextField(new Rect(Screen.width * 0.01f, Screen.height * 0.3f, Screen.width * 0.3f, Screen.height * 0.1f), m_issueComment, 25);
            if (GUI.Button(new Rect(Screen.width * 0.01f, Screen.height * 0.41f, Screen.width * 0.3f, Screen.height * 0.02f), "Send"))
            {
                Send();
            }
            if (GUI.Button(new Rect(Screen.width * 0.01f, Screen.height * 0.54f, Screen.width * 0.3f, Screen.height * 0.02f), "Cancel"))
            {
                m_waitingComment = false;
            }
        }
    }

#pragma warning disable 1998
    async void Send()
    {
        if (!GameConfig.Instance.IsTestImages) return;

        // Hides the comment box before any request starts, so its buttons are gone while the
        // requests run.
        m_waitingComment = false;
        var img = m_photographer.TakeAPhoto(true);

        // Create issue
        var issue = new JiraIssue();
        issue.fields.summary = string.Format("Content problems! ImageId: {0}", GameManager.CurrentWorkData.ImageInfo.Key);
        issue.fields.project.id = "10030";
        issue.fields.issuetype.id = "10004";

        string dataJira = JsonUtility.ToJson(issue);

        var uwr = CreateJsonUnityWebRequest("https://tracker.example/rest/api/3/issue", dataJira);
        var header = uwr.GetRequestHeader("Authorization");
        await uwr.SendWebRequest();

        // 401 and 403 are tested before the generic error check so they get their own messages;
        // any other HTTP or network failure gets the generic one.
        if (uwr.responseCode == 401)
        {
            DialogToolWrapper.ShowCustomDialog("Error: the authentication credentials are incorrect or missing", "OK");
            return;
        }
        else if(uwr.responseCode == 403)
        {
            DialogToolWrapper.ShowCustomDialog("Error: the user is not permitted to access the application", "OK");
            return;
        }
        else
        if (uwr.isHttpError || uwr.isNetworkError)
        {
            DialogToolWrapper.ShowCustomDialog("Error sending...", "OK");
            return;
        }

        // The downloaded text is read first, and only then is the request disposed, before the
        // variable is reused.
        var issueResp = JsonUtility.FromJson<IssueResponse>(uwr.downloadHandler.text);
        uwr.Dispose();

        // Add image
        uwr = CreateImageUnityWebRequest(string.Format("https://tracker.example/rest/api/3/issue/{0}/attachments", issueResp.key), img.EncodeToJPG());
        await uwr.SendWebRequest();

        // Returning from here or later leaves the issue already created on the tracker.
        if (uwr.responseCode == 403)
        {
            DialogToolWrapper.ShowCustomDialog("Error: the user is not permitted to access the application", "OK");
            return;
        }
        else if(uwr.responseCode == 404)
        {
            DialogToolWrapper.ShowCustomDialog("Error: issue is not found/user does not have permission to view the issue", "OK");
            return;
        }
        else if(uwr.responseCode == 413)
        {
            DialogToolWrapper.ShowCustomDialog("Error: the attachments exceed the maximum attachment size for issues", "OK");
            return;
        }
        else
        if (uwr.isHttpError || uwr.isNetworkError)
        {
            DialogToolWrapper.ShowCustomDialog("Error sending attachments...", "OK");
            return;
        }

        // Comment
        if (!string.IsNullOrEmpty(m_issueComment))
        {
            // Backslashes are doubled before quotes are escaped; in the other order, the
            // backslashes added for quotes would be doubled too. For example, a"b becomes a\"b.
            string escapedComment = m_issueComment.Replace("\\", "\\\\").Replace("\"", "\\\"");
            // Builds the comment body by hand in the tracker's document format: a doc holding one
            // paragraph that holds one text node.
            string commentData = "{\"body\": " +
                                        "{\"type\":\"doc\"," +
                                        "\"version\":1," +
                                        "\"content\":" +
                                            "[{\"type\":\"paragraph\"," +
                                            "\"content\":" +
                                                "[{\"type\":\"text\"," +
                                                "\"text\":\"" + escapedComment + "\"}]" +
                                            "}]}}";

            uwr = CreateJsonUnityWebRequest(string.Format("https://tracker.example/rest/api/3/issue/{0}/comment", issueResp.key), commentData);
            await uwr.SendWebRequest();
            // This step checks for no specific status codes, only the generic HTTP or network
            // failure.
            if (uwr.isHttpError || uwr.isNetworkError)
            {
                DialogToolWrapper.ShowCustomDialog("Error sending comment...", "OK");
                return;
            }
        }

        DialogToolWrapper.ShowCustomDialog("Issue created success", "OK");
    }

    /// <summary>
    /// Every JSON call goes through here: a POST with a UTF-8 body and Basic auth. The buffer
    /// download handler lets Send read the response text.
    /// </summary>
    UnityWebRequest CreateJsonUnityWebRequest(string url, string param)
    {
        var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(param);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.SetRequestHeader("Authorization", "Basic " + GetAuthToken());
        request.SetRequestHeader("Accept", "application/json");
        request.SetRequestHeader("Content-Type", "application/json");
        request.downloadHandler = new DownloadHandlerBuffer();

        return request;
    }

    /// <summary>
    /// UnityWebRequest.Post builds the multipart body from the form sections. The file name carries
    /// the current image key, and the no-check token header goes with the upload.
    /// </summary>
    UnityWebRequest CreateImageUnityWebRequest(string url, byte[] data)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormFileSection("file", data, string.Format("contentBug_{0}.jpg", GameManager.CurrentWorkData.ImageInfo.Key), "image/jpeg"));

        UnityWebRequest www = UnityWebRequest.Post(url, formData);
        www.SetRequestHeader("Authorization", "Basic " + GetAuthToken());
        www.SetRequestHeader("Accept", "application/json");
        www.SetRequestHeader("X-Atlassian-Token", "no-check");

        return www;
    }

    /// <summary>
    /// Basic auth takes a user:token pair encoded with the Base64Encode string extension.
    /// </summary>
    string GetAuthToken()
    {
        return "reporter@mail.example:<API_TOKEN>".Base64Encode();
    }
}
