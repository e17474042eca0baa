/*
 * Runs a one-way age gate. The user first answers a region question, then an age question whose
 * threshold depends on the region, then a privacy policy step if they are not a child. Each step
 * sets _currentMode, so Update enables only that step's confirm button once a choice has been
 * made. Children skip the policy step, and both paths end in ExitAgeGate, which records the gate
 * as passed, loads the game scene and hides the gate.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GdprGateController : MonoBehaviour
{
    private enum CurrentMode
    {
        AreaMode,
        AgeMode,
        PrivacyPolicyMode,
        Idle
    }

    private enum EuMode
    {
        Eu,
        NonEu
    }

    /// <summary>
    /// In Idle mode Update changes no buttons. StartAgeGate moves the mode to AreaMode.
    /// </summary>
    private CurrentMode _currentMode = CurrentMode.Idle;

    [Header("Region Info")]
    public GameObject AreaInfo;

    public Toggle NonEuToggle;
    public Toggle EuToggle;
    public Button LocationConfirmButton;

    [Header("Age Info")]
    public GameObject AgeInfo;

    public int AgeOfGdprChild;
    public int AgeOfCoppaChild;

    public TextMeshProUGUI AgeQuestion;

    public Toggle YoungerToggle;
    public Toggle OlderToggle;

    public Button AgeConfirmButton;

    [Header("Privacy Policy")]
    public GameObject PrivacyPolicy;

    public Toggle AcceptPolicy;
    public Button PolicyConfirmButton;

    private EuMode _euMode;

    // Update is called once per frame
    private void Update()
    {
        switch (_currentMode)
        {
            case CurrentMode.AreaMode:
                LocationConfirmButton.interactable = NonEuToggle.isOn || EuToggle.isOn;
                break;
            case CurrentMode.AgeMode:
                AgeConfirmButton.interactable = YoungerToggle.isOn || OlderToggle.isOn;
                break;
            case CurrentMode.PrivacyPolicyMode:
                PolicyConfirmButton.interactable = AcceptPolicy.isOn;
                break;
        }
    }

    public void StartAgeGate()
    {
        ShowRegionQuestion();
    }

    private void ShowRegionQuestion()
    {
        _currentMode = CurrentMode.AreaMode;
        AreaInfo.SetActive(true);
    }

    public void ConfirmRegionSelection()
    {
        // NonEu is checked first, so it wins if both toggles are on. If neither toggle is on,
        // nothing happens and the region panel stays open.
        if (NonEuToggle.isOn)
        {
            SetRegionAndContinue(EuMode.NonEu);
        }
        else if (EuToggle.isOn)
        {
            SetRegionAndContinue(EuMode.Eu);
        }
    }

    private void SetRegionAndContinue(EuMode selectedEuMode)
    {
        _euMode = selectedEuMode;
        AreaInfo.SetActive(false);
        ShowAgeQuestion();
    }

    private void ShowAgeQuestion()
    {
        _currentMode = CurrentMode.AgeMode;
        // This is only a fallback, because both EuMode values overwrite it.
        var age = 16;
        switch (_euMode)
        {
            case EuMode.Eu:
                age = AgeOfGdprChild;
                break;
            case EuMode.NonEu:
                age = AgeOfCoppaChild;
                break;
        }

        // Replaces the xxx marker in the localized question with the chosen age. For example, with
        // NonEu and AgeOfCoppaChild set to 13, the marker becomes 13.
        AgeQuestion.text = ScriptLocalization.ageGateAgeQuestion.Replace("xxx", age.ToString());

        AgeInfo.SetActive(true);
    }

    public void ConfirmAgeSelection()
    {
        if (YoungerToggle.isOn)
        {
            SetIsChildAndContinue(true);
        }
        else if (OlderToggle.isOn)
        {
            SetIsChildAndContinue(false);
        }
    }

    private void SetIsChildAndContinue(bool isChild)
    {
        // The flag is stored before the branch, so it is saved on both the child path and the
        // adult path.
        GdprPrefsManager.SetPlayerIsChild(isChild);
        if (!isChild)
        {
            AgeInfo.SetActive(false);
            ShowPrivacyPolicy();
        }
        else
        {
            ExitAgeGate();
        }
    }

    /// <summary>
    /// Nothing is stored about the policy itself; ExitAgeGate saves only the gate-passed flag.
    /// </summary>
    public void AgreeToPrivacyPolicy()
    {
        ExitAgeGate();
    }

    private void ShowPrivacyPolicy()
    {
        _currentMode = CurrentMode.PrivacyPolicyMode;
        PrivacyPolicy.SetActive(true);
    }

    private void ExitAgeGate()
    {
        GdprPrefsManager.SaveGdprAgeGatePassed();
        SplashScreenHandler.Instance.LoadGameScene();
        // Hiding the object stops Update, and _currentMode is left in its last state.
        gameObject.SetActive(false);
    }
}
