/*
 * Relays five static events through a single instance that is kept across scene loads; any later
 * copy destroys its own object in Awake. Subscribers attach to the static events, so a
 * subscription does not depend on which instance exists. Each Fire method raises its event only
 * when the event has subscribers.
 */
using System;
using UnityEngine;

/// <summary>
/// Persistent relay of game-wide events; the Fire methods raise them for every subscriber.
/// </summary>
public class CustomEventDelegator : MonoBehaviour
{
    public static CustomEventDelegator Instance;

    public static event Action updatedQuizData;
    public static event Action errorUpdatingQuizData;
    public static event Action userHasLoggedIn;
    public static event Action userLoggedInToGooglePlay;
    public static event Action<GSAuthentication.ResponseType> onChangeCredentials;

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

    public void FireUpdatedQuizData()
    {
        // The null check makes firing with no subscribers do nothing instead of throwing a
        // NullReferenceException.
        if (updatedQuizData != null) updatedQuizData();
    }

    public void FireErrorUpdatingQuizData()
    {
        if (errorUpdatingQuizData != null) errorUpdatingQuizData();
    }

    public void FireUserHasLoggedIn()
    {
        if (userHasLoggedIn != null) userHasLoggedIn();
    }

    public void FireUserLoggedInToGooglePlay()
    {
        if (userLoggedInToGooglePlay != null) userLoggedInToGooglePlay();
    }

    public void FireOnChangeCredentials(GSAuthentication.ResponseType responseType)
    {
        if (onChangeCredentials != null) onChangeCredentials(responseType);
    }
}
