/*
 * Shows one modal window at a time and queues further requests. Each window's buttons get their
 * click listeners from a ModalWindowAttributes. ShowWindow reveals the holder or text buttons for
 * the type, adds hide, custom and click-sound listeners, and starts the show animation. HideWindow
 * strips every listener and plays the hide animation, then hands the next queued window back to
 * ShowWindow once the animator is closed. A one-second tick keeps the no-lives window's countdown
 * and buttons current.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class ModalWindowController : Singleton<ModalWindowController> 
{
	[HideInInspector]
	public bool showingWindow;
	/// <summary>
	/// Requests made while a window is up, drained one at a time after each close.
	/// </summary>
	Queue<ModalWindowAttributes> windowQueue;

	public Text informationText;

	public GameObject okHolder;
	public GameObject okCancelHolder;

	public Button okButton1;
	public Button okButton2;
	public Button cancelButton;
	public Button[] textButtons;
	public Button fullScreenButton;

	/// <summary>
	/// True only while a NoLives window is open, and gates NoLivesTick.
	/// </summary>
	bool noLivesActive = false;
	DateTime noLivesDT = DateTime.Now;
	#region Private
	Animator anim;
	int closedHash;

	bool getLife = false;
	TimeSpan tempTimeSpan;
	#endregion

	#region MonoBehaviour methods
	//Awake is always called before any Start functions
	protected override void Awake()
	{
		base.Awake();

		//Get a component reference to this object's Animator component
		anim = GetComponent<Animator> ();
		// Hashed once, so Closed can compare against the animator's current full path on each
		// check.
		closedHash = Animator.StringToHash("Base Layer Window.Closed");
		windowQueue = new Queue<ModalWindowAttributes>();
	}

	void Start()
	{
		// Runs NoLivesTick every second, starting after one second, whether or not a window is
		// open.
		InvokeRepeating("NoLivesTick", 1, 1);
	}
	#endregion

	#region Public
	public void ShowWindow(ModalWindowAttributes attributes)
	{
		// A request made while a window is up is queued, and ShowWindow runs again with it after
		// the current window closes.
		if(showingWindow)
		{
			windowQueue.Enqueue(attributes);
			return;
		}
		showingWindow = true;

		//Отключаем все панели
		DeactivateAllButtons();

		//Установка информационного текста
		informationText.text = attributes.text;

		switch(attributes.type)
		{
			case ModalWindowType.OneButton:
				//Active одной кнопки
				okHolder.SetActive(true);
				//Установка действия кнопки
				okButton1.onClick.RemoveAllListeners();
				fullScreenButton.onClick.RemoveAllListeners();
				// Both the OK button and the full-screen button hide the window and run the first
				// action, so any tap dismisses it.
				if(attributes.autoHide)
				{
					okButton1.onClick.AddListener(HideWindow);
					fullScreenButton.onClick.AddListener(HideWindow);
				}
				if(attributes.buttonActions[0] != null)
				{
					okButton1.onClick.AddListener(attributes.buttonActions[0]);
					fullScreenButton.onClick.AddListener(attributes.buttonActions[0]);
				}
				fullScreenButton.enabled = true;
				break;
			case ModalWindowType.TwoButtons:
				//Active двух кнопочек
				okCancelHolder.SetActive(true);
				//Установка действий кнопок
				okButton2.onClick.RemoveAllListeners();
				cancelButton.onClick.RemoveAllListeners();

				if(attributes.autoHide)
				{
					okButton2.onClick.AddListener(HideWindow);
					cancelButton.onClick.AddListener(HideWindow);
				}

				if(attributes.buttonActions[0] != null)
				okButton2.onClick.AddListener(attributes.buttonActions[0]);

				if(attributes.buttonActions[1] != null)
				cancelButton.onClick.AddListener(attributes.buttonActions[1]);
				break;
			case ModalWindowType.TwoTextButtons:
				PrepareTextButtons(2, attributes);
				break;
			case ModalWindowType.ThreeTextButtons:
			case ModalWindowType.NoLives:
				PrepareTextButtons(3, attributes);
				break;
			default:
				break;
		}

		// NoLives starts with all text buttons locked, and other types unlock them again after an
		// earlier NoLives window.
		if(attributes.type == ModalWindowType.NoLives)
		{
			ToggleNoLives(true);
		}
		else
		{
			foreach(Button b in textButtons)
			{
				b.interactable = true;	
			}
		}
		
		// audio
		SetAudioPlay();
		Singleton<AudioManager>.Instance.PlayWindowFast();
		
		//Запускаем анимацию выезда окна
		anim.SetTrigger ("windowShow");		
	}
	
	/// <summary>
	/// Added after the window's own listeners, so the click sound plays after them. HideWindow
	/// removes it with the rest.
	/// </summary>
	void SetAudioPlay()
	{
		okButton1.onClick.AddListener(Singleton<AudioManager>.Instance.PlayClick);
		okButton2.onClick.AddListener(Singleton<AudioManager>.Instance.PlayClick);
		cancelButton.onClick.AddListener(Singleton<AudioManager>.Instance.PlayClick);

		for(int w=0; w<textButtons.Length; w++)
		{
			textButtons[w].onClick.AddListener(Singleton<AudioManager>.Instance.PlayClick);
		}

		fullScreenButton.onClick.AddListener(Singleton<AudioManager>.Instance.PlayClick);
	}

	public void ToggleNoLives(bool active)
	{
		noLivesActive = active;
		if(active)
		{
			getLife = false;
			noLivesDT = Singleton<GameStateController>.Instance.OldestLifeWasTakenAt();
			textButtons[1].gameObject.SetActive(false);
			foreach(Button b in textButtons)
			{
				b.interactable = false;
			}
			NoLivesTick();
		}
		else
		{
			getLife = false;
		}
	}

	public void NoLivesTick()
	{
		if(noLivesActive)
		{
			if(!getLife)
			{
				if(Singleton<GameStateController>.Instance.GetLives() <= 0)
				{
					// Remaining wait is the oldest-loss time plus the restore span, minus now.
					// Example: a loss 1200 s ago with a span of 1800 s leaves 600 s, shown as the
					// wait text plus 10:00. At 1 s or less the label reads play.
					tempTimeSpan = noLivesDT.Add(Singleton<GameStateController>.Instance.LifeRestoringTimeSpan) - DateTime.Now;
					if(tempTimeSpan.TotalSeconds > 1)
					{
						textButtons[0].GetComponentInChildren<Text>().text =  Singleton<LocalizationManager>.Instance.GetString("buttonwaitfor") + " " + TimeSpanExtension.ToString(tempTimeSpan, "mm:ss");
					}
					else
					{
						textButtons[0].GetComponentInChildren<Text>().text = Singleton<LocalizationManager>.Instance.GetString("buttonplay");
					}
				}
				else
				{
					getLife = true;
					textButtons[0].GetComponentInChildren<Text>().text = Singleton<LocalizationManager>.Instance.GetString("buttonplay");
					textButtons[0].interactable = true;
				}
			}
			bool video = Singleton<AdsManager>.Instance.IsReady(AdType.Life);
			// The second button shows only if a Life ad is ready and telling friends is allowed.
			// The third unlocks with paid status or a ready ad.
			bool facebook = video && Singleton<GameStateController>.Instance.CanTellFriends;

			textButtons[1].gameObject.SetActive(facebook);
			textButtons[1].interactable = facebook;

			textButtons[2].interactable = Singleton<GameStateController>.Instance.GetPaid() || video;
		}
	}

	/// <summary>
	/// Needs at least buttonCount entries in textButtons and in the attribute arrays, which the
	/// attribute constructor sizes per type.
	/// </summary>
	void PrepareTextButtons(int buttonCount, ModalWindowAttributes attributes)
	{
		for(int a=0; a<buttonCount; a++)
		{
			textButtons[a].gameObject.SetActive(true);
			textButtons[a].GetComponentInChildren<Text>().text = attributes.buttonText[a];
			textButtons[a].onClick.RemoveAllListeners();

			if(attributes.autoHide)
			{
				textButtons[a].onClick.AddListener(HideWindow);
			}
			
			if(attributes.buttonActions[a] != null)
			{
				textButtons[a].onClick.AddListener(attributes.buttonActions[a]);
			}
		}
	}

	void DeactivateAllButtons()
	{
		okHolder.SetActive(false);
		okCancelHolder.SetActive(false);
		foreach(Button button in textButtons)
		{
			button.gameObject.SetActive(false);
		}
	}

	public void HideWindow()
	{
		//Отключаем все слушатели нажатий кнопок
		okButton1.onClick.RemoveAllListeners();
		okButton2.onClick.RemoveAllListeners();
		cancelButton.onClick.RemoveAllListeners();
		
		foreach(Button button in textButtons)
		{
			button.onClick.RemoveAllListeners();
		}

		fullScreenButton.onClick.RemoveAllListeners();
		fullScreenButton.enabled = false;

		showingWindow = false;

		if(noLivesActive)
		{
			ToggleNoLives(false);
		}

		//audio
		Singleton<AudioManager>.Instance.PlayWindowFast();

		//Запускаем анимашку закрытия
		anim.SetTrigger("windowHide");
		
		// Only one queued window is shown per close, and the next follows when that one is hidden.
		if(windowQueue.Count > 0) StartCoroutine(WaitForWindowClosing());
	}

	bool Closed()
	{
		return anim.GetCurrentAnimatorStateInfo(0).fullPathHash == closedHash;
	}

	IEnumerator WaitForWindowClosing()
	{
		yield return new WaitUntil(Closed);
		// Checked again because ClearQueue may have emptied the queue during the close animation.
		if(windowQueue.Count > 0) 
		{
			ShowWindow(windowQueue.Dequeue());
		}
	}


	public void ClearQueue()
	{
		windowQueue.Clear();
	}
	#endregion
}
