/*
 * Opens the privacy policy web page in the system browser when invoked.
 */
using UnityEngine;

public class ReadPrivacyPolicy : MonoBehaviour
{
    public void GoToPrivacyPolicy()
    {
        Application.OpenURL("https://www.publisher.example/privacy-policy/");
    }
}
