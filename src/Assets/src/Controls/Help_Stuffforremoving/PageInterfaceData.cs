/*
 * Looks up a page's help, tale, task and progress texts by name in its TextHolder and sends each
 * to its control as an event. It starts the tale on PageAppear, or after two seconds if that comes
 * first. On GameIsDone it disables page input, optionally waits, plays the ending speech on the
 * teller channel and waits for it to stop. It then activates the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextHolder))]
[RequireComponent(typeof(AutoSubscriber))]
public class PageInterfaceData : MonoBehaviour
{
	public string StartTaleSound;
	public string EndTaleSound;
	
	public string TaleText = "tale";
	public string HelpText = "help";
	
	public string TaskText = "task";
	public string ProgressText = "progress";
	public string ProgressFormatText = "progress_format";
	
	public int TotalItems = -1;
	
	public List<TellerControl.TalePart> MultipartTale = new List<TellerControl.TalePart>();
	
	/// <summary>
	/// Values of zero or below skip the matching wait.
	/// </summary>
	public float DelayBeforeEndTeller = -1.0f;
	public float DelayAfterEndTeller = -1.0f;


	public bool ShowTaleOnStart = true;

	private IEnumerator Start()
	{
		var textHolder = GetComponent<TextHolder>();
		if(textHolder != null && textHolder.Text != null)
		{
			// A missing name logs an error and an empty text logs a warning; in both cases the
			// callback is not run and nothing is sent.
			Action<string, Action<string>> setText = (textName, callback) =>
			{
				string text = textHolder.GetText(textName);
				if(text == null)
				{
					Debug.LogError(Logs.Fmt("Text [{0}] isn't specified", textName));
				}
				else if(text == string.Empty)
				{
					Debug.LogWarning(Logs.Fmt("Text [{0}] is empty string", textName));
				}
				else
				{
					callback(text);
				}
			};
			
			setText(HelpText, text => 
			{
				var ev = new HelpControl.SetHelpText();
				ev.Text = text;
				HelpControl.SetHelpText.Call(ev);
			});
			
			// Unnamed parts fall back to TaleText plus their index, e.g. "tale0", "tale1".
			if(MultipartTale == null || MultipartTale.Count == 0)
			{
				setText(TaleText, text => 
				{
					var ev = new TellerControl.SetTale();
					ev.TaleText = text;
					ev.TaleSound = StartTaleSound;
					TellerControl.SetTale.Call(ev);
				});
			} 
			else 
			{
				var taleParts = new TellerControl.TalePart[MultipartTale.Count];
				for(int i = 0; i < MultipartTale.Count; ++i)
				{
					var talePart = MultipartTale[i];
					string talePartTextName = 
						string.IsNullOrEmpty(talePart.Text) 
							? string.Format("{0}{1}", TaleText, i) 
							: talePart.Text;
					
					taleParts[i] = new TellerControl.TalePart() { Sound = talePart.Sound, Text = string.Empty };
					// setText calls back synchronously, so the slot for the current i is written
					// before the loop moves on; a part whose text is missing keeps an empty
					// string.
					setText(talePartTextName, text => { taleParts[i].Text = text; });
				}

				TellerControl.SetMultipartTale.Call(taleParts);
			}
		
			setText(TaskText, text =>
			{
				var ev = new ServiceText.SetTaskText();
				ev.Text = text.ToUpper();
				ServiceText.SetTaskText.Call(ev);
			});
			
			string progressText = textHolder.GetText(ProgressText);
			string progressFormat = textHolder.GetText(ProgressFormatText);
			// Sent when either string exists, so the receiver can get one of them as null.
			if(progressFormat != null || progressText != null)
			{
				var ev = new ServiceText.SetProgressText();
				ev.Text = progressText;
				ev.FormattedText = progressFormat;
				ServiceText.SetProgressText.Call(ev);
			}
		}
		
		// Makes startTale do its work once, whether PageAppear or the two-second fallback triggers
		// it.
		bool taleIsStarted = false;
		Action startTale = () =>
		{
			if(textHolder.Text == null) return;
			
			if(!taleIsStarted)
			{
				taleIsStarted = true;
				if(ShowTaleOnStart)
				{
					TellerControl.TaleEvent.Show();
				}
				
				if(TotalItems > 0)
				{
					ProgressTextHelper.InitializeProgress.Call(TotalItems);
				}
			}
		};

		var subscriber = GEvents.I.Subscribe<Page.PageAppear>(ev => { startTale(); });
		yield return new WaitForSeconds(2);
		subscriber.Unsubscribe();
		startTale();
	}
	
	private IEnumerator FinalizePage()
	{
		if(DelayBeforeEndTeller > 0) 
			yield return new WaitForSeconds(DelayBeforeEndTeller);
		
		// Only a null EndTaleSound skips the speech; an empty string is still passed to
		// StartSound.
		bool waitForSpeech = (EndTaleSound != null);
		if(waitForSpeech)
		{
			var ev = new Sounds.StartSound();
			ev.Channel = TellerControl.TellerSpeechChannel;
			ev.Sound = EndTaleSound;
			GuidWrapper sound = Sounds.StartSound.Call(ev);
			
			// Without a sound handle there is nothing to wait for.
			if(sound != Guid.Empty)
			{
				Sounds.SetSoundEventHandler.Call(sound, Sounds.SoundEvent.Stoped, () => { waitForSpeech = false; });
			} 
			else 
			{
				waitForSpeech = false;
			}
		}
		
		// Polls each frame until the Stoped handler clears the flag.
		while(waitForSpeech)
		{
			yield return null;
		}
		
		if(DelayAfterEndTeller > 0) 
			yield return new WaitForSeconds(DelayAfterEndTeller);
		
		Page.ActivateNextScene.Call();
	}
	
	[GEvents.EventHandler]
	private void HandleGameIsDone(Page.GameIsDone ev)
	{
		var inputEventToggledEvent = new PageInput.EnablePageInput();
		inputEventToggledEvent.Enable = false;
		PageInput.EnablePageInput.Call(inputEventToggledEvent);

		StartCoroutine(FinalizePage());
	}
	
}
