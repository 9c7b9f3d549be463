/*
 * Handles menu button actions: loading scenes by build index, quitting, opening web pages, and
 * closing the how-to-play panel while recording that in the data file. RestartButton and
 * GameExitButton restore Time.timeScale to 1, because the pause menu sets it to 0 and the value
 * persists across scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class GameControlManager : MonoBehaviour
{
    public GameObject howToPlay;
    public GameObject idForm;
    DataOptions data = new DataOptions();
    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/.lanrelia/project_xq/data.txt";
    private int help;
    private int id;
    public Volume volume;
    private DepthOfField dof;

    void Start()
    {

    }

    public void PlayButton()
    {
        SceneManager.LoadScene(1);
    }

    public void SettingButton()
    {
    }

    public void ExitButton()
    {
        Application.Quit();
    }

    public void PolicyButton()
    {
        Application.OpenURL("https://lanrelia.example/policy/");
    }

    public void SignupButton()
    {
        Application.OpenURL("https://account.lanrelia.example/signup");
    }

    public void HelpCheckButton()
    {
        howToPlay.SetActive(false);
        // replace.value only writes when "how-to-play" already exists in the file.
        data.replace.value(path, "how-to-play", "1");
        // Short-circuits: after the first successful TryGet, dof stays cached and the profile
        // lookup is skipped.
        if (dof != null || (volume != null && volume.profile != null && volume.profile.TryGet(out dof)))
        {
            dof.active = false;
        }
    }

    public void RestartButton()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(1);
    }

    public void GameExitButton()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(0);
    }
}
