/*
 * Shows a name-entry form over a blurred background on first run and hides it when the data file
 * already exists. Create writes the initial user record to the local file only.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class SimpleZalmezaID : MonoBehaviour
{
    DataOptions data = new DataOptions();
    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/.lanrelia/project_xq/data.txt";

    public InputField displaynameField;

    private int score = 0;
    private int rank = 0;
    public Volume volume;
    private DepthOfField dof;
    public GameObject idForm;

    void Start()
    {
        // Volume 컴포넌트의 DepthOfField 설정 가져오기
        if (volume != null && volume.profile != null)
        {
            if (volume.profile.TryGet(out dof))
            {
                // The blur stays on while the form is visible.
                dof.active = true; // 초기에는 Depth of Field 활성화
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

        // An existing data file counts as an already registered user, so the form is hidden and
        // the blur removed.
        if (Directory.Exists(Path.GetDirectoryName(path)) && File.Exists(path))
        {
            idForm.SetActive(false);
            if (dof != null)
            {
                dof.active = false;
            }
        }
    }

    public void Create()
    {
        // Each add rewrites the file, so the form is skipped from the next start. With "value" at
        // 1, the first SaveScore writes score1, replacing the "0" placeholder, and moves "value"
        // to 2.
        data.add(path, "new-user", $"{displaynameField.text}/{score}");
        data.add(path, "value", "1");
        data.add(path, "score1", "0");
        idForm.SetActive(false);
        if (dof != null)
        {
            dof.active = false;
        }
    }
}
