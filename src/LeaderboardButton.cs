/*
 * Makes a button's label pulse in scale forever. On click it plays a sound, punches the button's
 * scale, and opens a leaderboard popup under the object tagged UIContainer when the punch ends. A
 * player who isn't authenticated gets a not-connected modal instead, if a PopupManager exists.
 */
using DG.Tweening;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardButton : MonoBehaviour {

	public GameObject LeaderboardPrefab;

	private void Start()
	{
		GetComponentInChildren<TMPro.TextMeshProUGUI>().transform.DOScale(1.07f, 0.7f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuad).SetDelay(0.4f);
		//use delegate syntax to listen for button clicks
		GetComponent<Button>().onClick.AddListener(PunchButton);
	}

	void PunchButton(){// Make the button punch itself.
		QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
		// The popup opens from the tween's onComplete, so it appears only after the 0.25-second
		// punch.
		transform.
			DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.25f, 7, 0.3f)
			.SetEase(Ease.InQuad)
			.SetLoops(0).onComplete = OpenLeaderboardPopup;
	}

	public void OpenLeaderboardPopup()
	{
		if (!GS.Authenticated)
		{
			if (PopupManager.Instance != null)
			{
				PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
			}
			
			return;	
		}

		Instantiate(LeaderboardPrefab, GameObject.FindGameObjectWithTag("UIContainer").transform);
	}
}
