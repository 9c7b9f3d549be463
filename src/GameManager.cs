/*
 * Runs a timed digit-typing round. After a countdown it shows a row of key objects for a random
 * digit string and reads the first character typed each frame. It scores that character against
 * the current digit and adds or removes time. A finished string is replaced by the previewed next
 * one. A coroutine drains gameTime in real time while not paused; at zero the round ends and the
 * score is appended to the shared data file. Escape toggles a pause menu that freezes timeScale
 * and enables depth of field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class GameManager : MonoBehaviour
{
    DataOptions data = new DataOptions();
    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/.lanrelia/project_xq/data.txt";

    [Header("Key Settings")]
    public int generateKeyCount = 10;
    [ReadOnly]
    public string currentValue = "";
    [ReadOnly]
    public string nextValue = "";
    [ReadOnly]
    public string currentInputValue = "";

    [ReadOnly]
    public int currentIndex = 0;
    public AudioSource inputAudio;

    public GameObject content;
    /// <summary>
    /// One prefab per digit, indexed by the digit's value; digits with no prefab are skipped in
    /// SetKeys.
    /// </summary>
    public GameObject[] keys;
    [ReadOnly]
    public List<GameObject> spawnedObjects = new List<GameObject>();
    [ReadOnly]
    public Animator[] am;

    public Text nextValueText;
    public InputField userInput;

    public bool isSuc;
    public Color successColor;
    public Color failureColor;

    [Header("Display Settings")]
    public int startTime = 3;
    public string startText = "QUIECT!";
    public bool isStart;
    public Text startTimeText;

    [ReadOnly]
    public int keyCount;
    [ReadOnly]
    public int successKey;
    public string displayname;
    public int score;
    public float accurcy;

    public Text userText;
    public Text pauseUserText;
    public Text displayText;
    public Slider timeBar;
    public Text timeText;

    [Header("Timer Settings")]
    public float gameTime = 120f;
    private Animator cameraAnimator;
    [ReadOnly]
    public float targetTime;

    [Header("Menu Settings")]
    public Volume volume;
    public GameObject menuObject;
    public Text menuUserStateText;

    private DepthOfField dof;

    [Header("Over Settings")]
    public GameObject over;
    public Text resultText;

    void Start()
    {
        // load throws when "new-user" is missing, so this scene expects the data file to have been
        // created already.
        string[] userInfo = data.load(path, "new-user").Split('/');
        userText.text = userInfo[0];
        pauseUserText.text = userText.text;

        over.SetActive(false);

        StartCoroutine(InitStartTime());
        // Keys are spawned immediately and are visible during the countdown, but input is ignored
        // until isStart is set.
        InitCurrentValue();
    }

    void Update()
    {
        if (isStart)
        {
            // Input, HUD and blur reset run only while unpaused; UIManager runs either way so
            // Escape can also resume.
            if (!menuObject.activeSelf)
            {
                currentInputValue = userInput.text;
                InputManager();
                KeepInputFieldSelected();
                DisplayState();
                InitGameUI(); // 게임 UI 초기화
            }
            UIManager();
        }
    }

    IEnumerator InitStartTime()
    {
        // Counts down from startTime to 1, one real second per step, since WaitForSecondsRealtime
        // ignores timeScale. With startTime 3 it shows 3, 2, 1, then startText, then clears, about
        // five seconds in all.
        for (int i = startTime; i > 0 && i <= startTime; i--)
        {
            yield return new WaitForSecondsRealtime(1);
            startTimeText.text = i.ToString();
        }
        yield return new WaitForSecondsRealtime(1);
        startTimeText.text = startText;
        yield return new WaitForSecondsRealtime(1);
        startTimeText.text = "";

        InitAllFunctions();
    }

    private void InitAllFunctions()
    {
        isStart = true;
        // Set before TimeSetting starts so the bar's maximum equals the full starting time.
        timeBar.maxValue = gameTime;
        StartCoroutine(TimeSetting());
        InitGameUI();
        InitDisplay();
    }

    private void InitDisplay()
    {
        // The camera needs an Animator, since InputManager triggers it on every keystroke.
        cameraAnimator = Camera.main.GetComponent<Animator>();
    }

    private void InitGameUI()
    {
        menuObject.SetActive(false);
        if (volume != null && volume.profile != null)
        {
            if (volume.profile.TryGet(out dof))
            {
                dof.active = false;
            }
            else
            {
                Debug.LogWarning("DepthOfField 컴포넌트를 찾을 수 없습니다.");
            }
        }
        else
        {
            Debug.LogWarning("Volume 컴포넌트 또는 프로필이 없습니다.");
        }
    }

    private void UIManager()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuObject.activeSelf)
            {
                ResumeGame();
            }
            else
            {
                PauseGame();
            }
        }
    }

    private void PauseGame()
    {
        if (volume != null && volume.profile != null)
        {
            if (volume.profile.TryGet(out dof))
            {
                dof.active = true;

                // The menu shows accuracy unformatted, while DisplayState uses two decimals.
                menuUserStateText.text = $"SCORE / {score}\n" +
                $"ACCURCY / {accurcy}%\n" +
                $"TIME / {gameTime:F2}s";
            }
            else
            {
                Debug.LogWarning("DepthOfField 컴포넌트를 찾을 수 없습니다.");
            }
        }

        menuObject.SetActive(true);
        // A timeScale of 0 makes TimeSetting yield without subtracting time.
        Time.timeScale = 0f;
        userInput.enabled = false;
    }

    private void ResumeGame()
    {
        if (volume != null && volume.profile != null)
        {
            if (volume.profile.TryGet(out dof))
            {
                dof.active = false;
            }
            else
            {
                Debug.LogWarning("DepthOfField 컴포넌트를 찾을 수 없습니다.");
            }
        }

        menuObject.SetActive(false);
        Time.timeScale = 1f;
        userInput.enabled = true;
    }

    private void DisplayState()
    {
        // Percent of typed characters that matched; for example 8 of 10 gives 80, and no input yet
        // gives 100.
        accurcy = keyCount > 0 ? ((float)successKey / keyCount) * 100 : 100;

        // Rereads the data file every frame.
        string[] userInfo = data.load(path, "new-user").Split('/');
        userText.text = userInfo[0];
        displayText.text = $"SCORE / {score}\n" +
               $"ACCURACY / {accurcy:F2}%";
        pauseUserText.text = userText.text;
        timeBar.value = gameTime;
        timeText.text = $"TIME / {gameTime:F2}s";
    }

    void KeepInputFieldSelected()
    {
        if (userInput != null && !userInput.isFocused)
        {
            userInput.Select();
            userInput.ActivateInputField();
        }
    }

    private void InitCurrentValue()
    {
        // On the first call nextValue is empty, so a fresh string is made; later calls promote the
        // previewed string. The new preview always differs from the current string.
        currentValue = string.IsNullOrEmpty(nextValue) ? GenerateNewRandomString(generateKeyCount, "") : nextValue;
        nextValue = GenerateNewRandomString(generateKeyCount, currentValue);
        nextValueText.text = $"NEXT / {FormatNextValue(nextValue)}";
        currentIndex = 0;
        SetKeys();
        InitializeAnimators();
    }
    private void InitializeAnimators()
    {
        // Sized by generateKeyCount but filled from spawnedObjects; slots past the spawned count
        // stay null, and SetKeyColorAndTrigger checks for null.
        am = new Animator[generateKeyCount];

        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            Animator anim = spawnedObjects[i].GetComponent<Animator>();
            if (anim != null && anim.runtimeAnimatorController != null)
            {
                am[i] = anim;
            }
            else
            {
                Debug.LogWarning($"Animator at spawned object {i} is not properly set up or has no AnimatorController");
                am[i] = null; // null 설정하여 나중에 null 검사
            }
        }
    }

    private void SetKeys()
    {
        foreach (Transform child in content.transform)
        {
            // Destroy is deferred to the end of the frame, but clearing the list means only the
            // new objects are indexed.
            Destroy(child.gameObject);
        }
        spawnedObjects.Clear();
        foreach (char digitChar in currentValue)
        {
            // currentValue holds only digits from GenerateRandomString, so the parse yields 0 to
            // 9.
            int number = int.Parse(digitChar.ToString());
            if (number >= 0 && number < keys.Length)
            {
                GameObject spawnedObject = Instantiate(keys[number]);
                spawnedObject.transform.SetParent(content.transform, false);
                spawnedObject.transform.localScale = Vector3.one;
                spawnedObjects.Add(spawnedObject);
            }
        }
    }

    private void InputManager()
    {
        if (currentInputValue.Length > 0)
        {
            // Only the first character is used, and the field is cleared after it, so extra
            // characters entered in the same frame are discarded.
            char inputChar = currentInputValue[0];
            // Every character counts as a keystroke, including non-digits, which lowers accuracy
            // when wrong.
            keyCount++;
            cameraAnimator.SetTrigger("isPress");

            if (char.IsDigit(inputChar))
            {
                inputAudio.Play();
            }

            // Correct: +100 score and +0.5 s, capped at the bar maximum. Wrong: −50 score floored
            // at 0 and −10 s floored at 0, which can end the round at once.
            if (inputChar == currentValue[currentIndex])
            {
                successKey++;
                score += 100;
                SetKeyColorAndTrigger(currentIndex, successColor);
                gameTime = Mathf.Min(gameTime + 0.5f, timeBar.maxValue);
            }
            else
            {
                score = Mathf.Max(0, score - 50);
                SetKeyColorAndTrigger(currentIndex, failureColor);
                gameTime = Mathf.Max(0, gameTime - 10f);
            }

            currentIndex++;
            userInput.text = "";

            // After generateKeyCount keystrokes the row is rebuilt and currentIndex returns to 0.
            if (currentIndex >= generateKeyCount)
            {
                InitCurrentValue();
            }
        }
    }

    private void SetKeyColorAndTrigger(int index, Color color)
    {
        // Bounds checks keep a skipped or missing key object from throwing.
        if (index >= 0 && index < spawnedObjects.Count)
        {
            Image imageComponent = spawnedObjects[index].GetComponent<Image>();
            if (imageComponent != null)
            {
                imageComponent.color = color;
            }

            if (index >= 0 && index < am.Length && am[index] != null)
            {
                if (am[index].runtimeAnimatorController != null)
                {
                    am[index].SetTrigger("isPress");
                }
                else
                {
                    Debug.LogWarning($"Animator at index {index} does not have an AnimatorController");
                }
            }
        }
    }

    private string GenerateRandomString(int length)
    {
        string result = "";
        for (int i = 0; i < length; i++)
        {
            result += Random.Range(0, 10).ToString();
        }
        return result;
    }

    /// <summary>
    /// Regenerates until the result differs from currentValue; with 10 digits a repeat has a 1 in
    /// 10^10 chance, so one pass is almost always enough.
    /// </summary>
    private string GenerateNewRandomString(int length, string currentValue)
    {
        string newValue;
        do
        {
            newValue = GenerateRandomString(length);
        } while (newValue == currentValue);

        return newValue;
    }

    /// <summary>
    /// Puts a space between characters, for example "123" becomes "1 2 3".
    /// </summary>
    private string FormatNextValue(string value)
    {
        string result = "";
        for (int i = 0; i < value.Length; i++)
        {
            result += value[i];
            if (i < value.Length - 1)
            {
                result += " ";
            }
        }
        return result;
    }

    IEnumerator TimeSetting()
    {
        while (gameTime > 0)
        {
            if (Time.timeScale == 0)
            {
                yield return null;
                continue;
            }

            // Subtracts the real time actually elapsed around the wait rather than a fixed 0.01,
            // so frame overshoot still drains the clock accurately.
            float waitStart = Time.realtimeSinceStartup;
            yield return new WaitForSecondsRealtime(0.01f);
            
            gameTime -= Time.realtimeSinceStartup - waitStart;
            
            if (gameTime < 0)
            {
                gameTime = 0;
            }
        }

        // Also reached when a wrong-key penalty drops gameTime to 0, since the loop condition is
        // checked after each wait.
        GameOver();
    }

    private void GameOver()
    {
        Debug.Log("Game Over");
        // Clearing isStart stops Update from reading input or handling Escape.
        isStart = false;
        if (dof != null)
        {
            dof.active = true;
        }
        over.SetActive(true);
        string[] userInfo = data.load(path, "new-user").Split('/');
        resultText.text = $"{userInfo[0]}\n{score}\n{accurcy:f00}%";
        SaveScore(score);
    }

    void SaveScore(int currentScore)
    {
        // "value" is the next free slot: with value "1" the score goes to score1 and value becomes
        // "2". load throws if "value" is missing.
        int scoreIndex = int.Parse(data.load(path, "value"));
        data.add(path, $"score{scoreIndex}", currentScore.ToString());
        data.add(path, "value", (scoreIndex+1).ToString());
    }
}
