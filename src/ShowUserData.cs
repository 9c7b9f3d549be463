/*
 * Each frame shows the stored display name and a score history from the shared data file. The name
 * comes from "new-user", then scores from score0 up to score(value−1) are sorted descending and
 * shown as a high score plus up to seven entries. Placeholders appear when the file is absent, and
 * the file is reread several times per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public class ShowUserData : MonoBehaviour
{
    public Text nameText;
    public Text scoreText;
    public Text historyText;

    private DataOptions data = new DataOptions();
    private string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/.lanrelia/project_xq/data.txt";

    void Update()
    {
        // With no data file yet, fixed placeholder text is shown and nothing is loaded.
        if (!Directory.Exists(Path.GetDirectoryName(path)) || !File.Exists(path))
        {
            nameText.text = "NULL";
            scoreText.text = "SCORE | 0";
            historyText.text = "No History";
            return;
        }

        // 사용자 이름과 점수 업데이트
        string[] userData = data.load(path, "new-user").Split('/');
        // "new-user" holds "name/score", so fewer than two parts means the record is malformed.
        if (userData.Length >= 2)
        {
            nameText.text = userData[0];
            // Replaced later in this frame by the high score, unless UpdateHistoryText fails
            // before setting it.
            scoreText.text = "SCORE | " + userData[1];
        }
        else
        {
            nameText.text = "Invalid Data";
            scoreText.text = "SCORE | 0";
        }

        // 히스토리 업데이트
        UpdateHistoryText();
    }

    private void UpdateHistoryText()
    {
        try
        {
            List<int> scores = new List<int>();
            // "value" is the number of slots to scan: "3" checks score0, score1 and score2,
            // skipping any that are absent. A non-numeric entry lands in the catch.
            int totalEntries = int.Parse(data.load(path, "value"));

            // 모든 점수 읽기
            for (int i = 0; i < totalEntries; i++)
            {
                string scoreKey = $"score{i}";
                if (data.check.key(path, scoreKey) == "true")
                {
                    int score = int.Parse(data.load(path, scoreKey));
                    scores.Add(score);
                }
            }

            // 점수 내림차순 정렬 (버블 정렬)
            BubbleSortDescending(scores);

            // 최고 점수 저장
            if (scores.Count > 0)
            {
                scoreText.text = $"HIGH SCORE | {scores[0]}";
            }
            else
            {
                scoreText.text = "HIGH SCORE | 0";
            }

            // 히스토리 텍스트 업데이트
            historyText.text = "";
            // Shows at most the seven highest scores.
            for (int i = 0; i < Mathf.Min(7, scores.Count); i++)
            {
                historyText.text += $"{i + 1}. {scores[i]}\n";
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Error updating history: " + ex.Message);
            historyText.text = "Error loading history";
        }
    }

    // 버블 정렬 (내림차순 정렬)
    private void BubbleSortDescending(List<int> list)
    {
        // Sorts in place by swapping adjacent out-of-order pairs; after pass i the i+1 smallest
        // sit at the end. For example [3,9,5] becomes [9,5,3] in one pass.
        int count = list.Count;
        for (int i = 0; i < count - 1; i++)
        {
            for (int j = 0; j < count - i - 1; j++)
            {
                if (list[j] < list[j + 1]) // 점수를 내림차순 정렬
                {
                    int temp = list[j];
                    list[j] = list[j + 1];
                    list[j + 1] = temp;
                }
            }
        }
    }
}
