/*
 * Plays background music and UI sound effects through the InAudio library, kept in one persistent
 * instance. Start keeps the first instance across scene loads and destroys any later copy, reads
 * the saved sound and language preferences, then starts the music unless sound is off. A shared
 * `_muted` flag makes most playback methods return early. `Mute` stops all music and `UnMute`
 * clears the flag and plays the music group again. `PauseBgm` stores the music volume before
 * zeroing it so `ResumeBgm` can put it back.
 */
using InGameAudio;
using UnityEngine;

public class QuizAudioPlayer : MonoBehaviour {

    private enum AudioLanguage {
        German, French, Turkish, English, Korean
    }

    public static QuizAudioPlayer Instance;

    public InMusicGroup BackgroundMusic;
    public InAudioNode MenuButtonAudioNode;
    public InAudioNode TimerAudioNode;
    public InAudioNode AchievementAudioNode;

    private bool _muted;
    private float _currentVolume;
    private AudioLanguage _selectedLanguage;
    
    void Start() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);

            // Sound is off only when the Sound key exists and holds 0. A missing key leaves sound
            // on.
            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Sound) &&
                PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Sound) == 0) {
                _muted = true;
            }

            // Maps the saved locale string to a language. For example, "tr_TR" gives Turkish,
            // while a missing or unknown value falls back to English.
            switch (PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language)) {
                case "en_US":
                    _selectedLanguage = AudioLanguage.English;
                    break;
                case "de_DE":
                    _selectedLanguage = AudioLanguage.German;
                    break;
                case "ko_KR":
                    _selectedLanguage = AudioLanguage.Korean;
                    break;
                case "tr_TR":
                    _selectedLanguage = AudioLanguage.Turkish;
                    break;
                case "fr_FR":
                    _selectedLanguage = AudioLanguage.French;
                    break;
                default:
                    _selectedLanguage = AudioLanguage.English;
                    break;
            }

            // A muted start plays no music; `UnMute` starts it later.
            if (_muted) {
                return;
            }

            StartBgm();

        }
        else {
            Destroy(gameObject);
        }
    }

    public void StartBgm() {
        if (_muted) {
            return;
        }

        InAudio.Music.Play(BackgroundMusic);

    }

    public void Mute() {
        _muted = true;
        InAudio.Music.StopAll(0.1f, InAudioLeanTween.LeanTweenType.linear);
    }

    public void UnMute() {
        _muted = false;
        InAudio.Music.Play(BackgroundMusic);
    }

    public void PauseBgm() {
        if (_muted) {
            return;
        }

        // Saves the volume before silencing, so `ResumeBgm` can restore it. If `ResumeBgm` runs
        // with no earlier `PauseBgm`, it sets the field's default value of 0.
        _currentVolume = InAudio.Music.GetVolume(BackgroundMusic);
        InAudio.Music.SetVolume(BackgroundMusic, 0);
    }

    public void ResumeBgm() {
        if (_muted) {
            return;
        }

        InAudio.Music.SetVolume(BackgroundMusic, _currentVolume);
    }

    public void StopBgm()
    {
        // Unlike the other music calls, this ignores `_muted` and fades the group out over one
        // second.
        InAudio.Music.FadeAndStop(BackgroundMusic, 1f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
    }

    public void PlaySoundPlayerSpawning() {
    }

    public void PlayWelcomeAnnounce() {
    }

    public void PlayMenuButtonSound() {
        if (_muted) {
            return;
        }

        // Each effect plays on the object tagged MainCamera, looked up anew on every call.
        InAudio.Play(GameObject.FindGameObjectWithTag("MainCamera").gameObject, MenuButtonAudioNode, null);
    }

    public void PlaySecondaryButtonSound() {
        if (_muted) {
            return;
        }

        // The secondary and start button sounds play the same node as the menu button.
        InAudio.Play(GameObject.FindGameObjectWithTag("MainCamera").gameObject, MenuButtonAudioNode, null);
    }

    public void PlayStartButtonSound()
    {
        if (_muted)
        {
            return;
        }

        InAudio.Play(GameObject.FindGameObjectWithTag("MainCamera").gameObject, MenuButtonAudioNode, null);
    }

    public void PlayTimerSound() {
        if (_muted) {
            return;
        }

        InAudio.Play(GameObject.FindGameObjectWithTag("MainCamera").gameObject, TimerAudioNode, null);
    }
    
    public void PlayBattleHasBegunAnnounce() {
    }

    public void PlayShutdownAnnounce()
    {
    }

    public void PlayAchievementSound() {
        if (_muted) {
            return;
        }

        InAudio.Play(GameObject.FindGameObjectWithTag("MainCamera").gameObject, AchievementAudioNode, null);
    }
}
