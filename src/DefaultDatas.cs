/*
 * Handles the account-creation form. It checks the name and password fields, passes them to
 * SimpleID.Create, then seeds the shared data file with the user record and default settings and
 * swaps idForm for helpForm.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class DefaultDatas : MonoBehaviour
{
    DataOptions data = new DataOptions();
    /// <summary>
    /// The same path is built in every class that uses DataOptions, so they all read and write one
    /// store.
    /// </summary>
    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/.lanrelia/project_xq/data.txt";

    [Header("User Settings")]
    public Volume volume;
    private DepthOfField dof;

    public Text log;

    public InputField displaynameField;
    public InputField passwordField;
    public InputField confirmPasswordField;

    private int score;
    private string rank = "0";
    public GameObject idForm;
    public GameObject helpForm;
    private int checktID;

    void Start()
    {
    }

    public void CreateButton()
    {
        var simpleID = FindFirstObjectByType<SimpleID>();
        if (displaynameField == null || passwordField == null || string.IsNullOrEmpty(displaynameField.text) || string.IsNullOrEmpty(passwordField.text))
        {
            log.text += "Error. The display name is either identical or empty, and the password is empty.\n";
            return;
        }
        // On a mismatch nothing is sent and nothing is written.
        if (passwordField.text == confirmPasswordField.text)
        {
            simpleID.Create(displaynameField.text, passwordField.text, score, rank);
            log.text += "Success. Created a SIMPLE ID\n";
            idForm.SetActive(false);
            // "new-user" holds "name/score", which other classes split on '/'. "value" is the next
            // score slot index that SaveScore reads. Each add rereads and rewrites the file.
            data.add(path, "new-user", $"{displaynameField.text}/{score}");
            data.add(path, "value", "1");
            data.add(path, "create-id", "1");
            data.add(path, "how-to-play", "1");
            data.add(path, "audio-size", "0.2");
            data.add(path, "window-mode", "0");
            helpForm.SetActive(true);
        }
        else
        {
            log.text += "Error. Password does not match.\n";
        }
    }
}
