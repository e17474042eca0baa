/*
 * Drives a GDPR consent popup for one of three services. SetUpConsentPopup fills the question
 * texts and shows the main panel. TryDenyConsent and ReturnToQuestion switch between the question
 * and a decline confirmation. GrantConsent and DenyConsent map the current ConsentTypes value to a
 * GdprPrefsKey, store the answer through GdprPrefsManager, report it with
 * FireConsentQuestionAnswered and then destroy the popup. SetUpConsentPopup must run first,
 * because it selects the type and turns on the confirm-button gating in Update.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GdprConsentController : MonoBehaviour
{
    public enum ConsentTypes
    {
        GamesparksRegistration,
        FirebaseRegistration,
        PlayGamesSync
    }

    public GameObject MainContainer;
    public GameObject DenyContainer;

    public TextMeshProUGUI ConsentQuestionText;
    public TextMeshProUGUI DenyQuestionText;

    public Toggle AcceptToggle;
    public Button ConfirmConsent;

    /// <summary>
    /// This flag is set only by SetUpConsentPopup, and until then Update leaves ConfirmConsent
    /// alone. It is never cleared, because answering destroys the popup.
    /// </summary>
    private bool _awaitingConsent;

    private ConsentTypes _currentConsentType;

    // Update is called once per frame
    private void Update()
    {
        if (_awaitingConsent)
        {
            // The confirm button stays disabled until the accept toggle is on, and this is
            // rechecked every frame.
            ConfirmConsent.interactable = AcceptToggle.isOn;
        }
    }

    public void SetUpConsentPopup(ConsentTypes consentType)
    {
        _currentConsentType = consentType;
        switch (_currentConsentType)
        {
            case ConsentTypes.GamesparksRegistration:
                ConsentQuestionText.text = ScriptLocalization.gdprConsentQuestionGamesparks;
                DenyQuestionText.text = ScriptLocalization.gdprConsentDeclineQuestionGamesparks;
                break;
            case ConsentTypes.FirebaseRegistration:
                ConsentQuestionText.text = ScriptLocalization.gdprConsentQuestionFirebase;
                DenyQuestionText.text = ScriptLocalization.gdprConsentDeclineQuestionFirebase;
                break;
            case ConsentTypes.PlayGamesSync:
                ConsentQuestionText.text = ScriptLocalization.gdprConsentQuestionPlayGamesSync;
                DenyQuestionText.text = ScriptLocalization.gdprConsentDeclineQuestionPlayGamesSync;
                break;
            default:
                // A value outside the three enum members throws before any panel is shown or any
                // state is changed except _currentConsentType.
                throw new ArgumentOutOfRangeException("consentType", consentType, null);
        }

        // The decline panel is hidden and the main panel is shown, so the popup always opens on
        // the question, even when it is reused.
        DenyContainer.SetActive(false);
        gameObject.SetActive(true);
        MainContainer.SetActive(true);
        _awaitingConsent = true;
    }

    public void TryDenyConsent()
    {
        MainContainer.SetActive(false);
        DenyContainer.SetActive(true);
    }

    public void ReturnToQuestion()
    {
        DenyContainer.SetActive(false);
        MainContainer.SetActive(true);
    }

    /// <summary>
    /// Stores the decline as value 2. Each save also uploads a snapshot of all consent keys. The
    /// preference is written before FireConsentQuestionAnswered(false) is raised, so the stored
    /// value is already in place when the event fires.
    /// </summary>
    public void DenyConsent()
    {
        switch (_currentConsentType)
        {
            case ConsentTypes.GamesparksRegistration:
                GdprPrefsManager.SaveDeclinedConsent(GdprPrefsManager.GdprPrefsKey.GamesparksConsentGranted);
                break;
            case ConsentTypes.FirebaseRegistration:
                GdprPrefsManager.SaveDeclinedConsent(GdprPrefsManager.GdprPrefsKey.FirebaseConsentGranted);
                break;
            case ConsentTypes.PlayGamesSync:
                GdprPrefsManager.SaveDeclinedConsent(GdprPrefsManager.GdprPrefsKey.PlayGamesSyncConsentGranted);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        GdprManager.Instance.FireConsentQuestionAnswered(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// This mirrors DenyConsent: the same type-to-key mapping stores value 1, reports true and then
    /// destroys the popup.
    /// </summary>
    public void GrantConsent()
    {
        switch (_currentConsentType)
        {
            case ConsentTypes.GamesparksRegistration:
                GdprPrefsManager.SaveGrantedConsent(GdprPrefsManager.GdprPrefsKey.GamesparksConsentGranted);
                break;
            case ConsentTypes.FirebaseRegistration:
                GdprPrefsManager.SaveGrantedConsent(GdprPrefsManager.GdprPrefsKey.FirebaseConsentGranted);
                break;
            case ConsentTypes.PlayGamesSync:
                GdprPrefsManager.SaveGrantedConsent(GdprPrefsManager.GdprPrefsKey.PlayGamesSyncConsentGranted);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        GdprManager.Instance.FireConsentQuestionAnswered(true);
        Destroy(gameObject);
    }
}
