using System;
using UnityEngine;

/// <summary>
/// Persistent owner of the consent popup; asks for one consent type at a time and tells the
/// subscribers the answer.
/// </summary>
public class GdprManager : MonoBehaviour
{
    public static GdprManager Instance;

    public static event Action<bool> ConsentQuestionAnswered;

    public GdprConsentController ConsentPopupPrefab;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The popup destroys itself once answered, so each question gets its own copy.
    /// </summary>
    public void AskForConsent(GdprConsentController.ConsentTypes consentType)
    {
        var popup = Instantiate(ConsentPopupPrefab, transform);
        popup.SetUpConsentPopup(consentType);
    }

    public void FireConsentQuestionAnswered(bool consentGranted)
    {
        if (ConsentQuestionAnswered != null) ConsentQuestionAnswered(consentGranted);
    }
}
