/*
 * Sends a "create" request with display name, password, score and rank as a JSON POST to
 * webAppUrl. The request runs in a coroutine, so Create returns at once and the outcome is only
 * logged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SimpleID : MonoBehaviour
{
    /// <summary>
    /// Serialized field, so a value set in the Inspector replaces this initializer; every request
    /// goes to it.
    /// </summary>
    public string webAppUrl = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec";

    public void Create(string displayName, string password, int score, string rank)
    {
        Dictionary<string, string> newData = new Dictionary<string, string>
        {
            {"action", "create"},
            {"displayName", displayName},
            {"password", password},
            {"score", score.ToString()},
            {"rank", rank}
        };

        StartCoroutine(SendDataToGoogleSheet(newData));
    }

    private IEnumerator SendDataToGoogleSheet(Dictionary<string, string> data)
    {
        string jsonData = SerializeDictionaryToJson(data);

        Debug.Log("Sending JSON Data");

        // The using block disposes the request after the response has been handled.
        using (UnityWebRequest www = new UnityWebRequest(webAppUrl, "POST"))
        {
            byte[] dataToSend = System.Text.Encoding.UTF8.GetBytes(jsonData);
            www.uploadHandler = new UploadHandlerRaw(dataToSend);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Google Sheets 요청 성공: " + www.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Google Sheets 요청 실패: " + www.error);
            }
        }
    }

    /// <summary>
    /// JsonUtility cannot serialize a Dictionary, so the pairs are copied into two parallel lists,
    /// producing {"keys":[...],"values":[...]} with matching positions.
    /// </summary>
    private string SerializeDictionaryToJson(Dictionary<string, string> dictionary)
    {
        return JsonUtility.ToJson(new SerializableDictionary(dictionary));
    }

    [System.Serializable]
    private class SerializableDictionary
    {
        public List<string> keys = new List<string>();
        public List<string> values = new List<string>();

        public SerializableDictionary(Dictionary<string, string> dict)
        {
            foreach (var pair in dict)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from the parallel lists by position; a repeated key keeps its
        /// last value.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            for (int i = 0; i < keys.Count; i++)
            {
                dictionary[keys[i]] = values[i];
            }
            return dictionary;
        }
    }
}
