/*
 * Runs a sequence game with shuffled action buttons. Start shuffles the button order and gives the
 * shuffled buttons the original slot positions. Once the teller is done, it sends the current true
 * action to Personage and pulses each icon in turn. A touch dims every button and is judged by
 * OnAnimationComplete. A correct answer moves the true action on from STAKE to LAUGH to HIDE, and
 * a correct HIDE ends the game. The true action and the reset are shared with Personage through
 * SendMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ComponentDescriptionAttribute(Name="Action Button Logic Component", WorkingScene="scene-05")]
[RequireComponent(typeof(AutoSubscriber))]
public class CActionButton:ComponentBase
{
        [SerializeField]
        public List<GameObject> ActionButtons;
	
        public GameObject Personage;

	[GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
	public class ActionComplete : GEvents.ActionEvent<CActionButton.ActionComplete>
        { }
	
	[GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
	public class ActionTouch : GEvents.ActionEvent<CActionButton.ActionTouch>
        {
		public enum ActionType
                {
			STAKE,
			LAUGH,
			HIDE,
			DANCE,
			SOLE,
                        NONE
		};
        public ActionType TypeAction;
        public GameObject Sender;
	}

	public EventPoint OnGoodAction = new EventPoint();
        public EventPoint OnBadAction = new EventPoint();
        public EventPoint OnFinish = new EventPoint();

        /// <summary>
        /// No initializer, so this starts at the enum's first member, STAKE, which is the first
        /// action the player must pick.
        /// </summary>
        private ActionTouch.ActionType m_currentTrueAction;
        /// <summary>
        /// Stays NONE except while an accepted correct touch awaits its animation; any other value
        /// blocks new touches.
        /// </summary>
        private ActionTouch.ActionType m_currentAction = ActionTouch.ActionType.NONE;
        /// <summary>
        /// Buttons in their current on-screen slot order; collapsed buttons are removed from it,
        /// but they stay in ActionButtons.
        /// </summary>
        private List<GameObject> m_currentActionButtonPosition;
        private bool m_startGame = false;
        private int m_currentIconPulse;
        	
        private void Start()
        {
            // The list that PermutateList returns receives the positions captured from
            // ActionButtons in their original order. So the i-th entry moves to where
            // ActionButtons[i] stood.
            m_currentActionButtonPosition = ActionButtons.PermutateList();
            
            List<Vector3> positions = new List<Vector3>();
            foreach (GameObject b in ActionButtons)
            {
                positions.Add(b.transform.position);
            }

            for(int i = 0; i < m_currentActionButtonPosition.Count; ++i)
            {
                m_currentActionButtonPosition[i].transform.position = positions[i];
            }
        }

        [GEvents.EventHandler]
        private void OnMashaHided(Page.StartTellerIsDone ev)
        {
            Personage.SendMessage("SetCurrentTrueAction", m_currentTrueAction);
            // запуск пульсации кнопок
            m_startGame = true;
            IconPulsation();
        }

        private void IconPulsation()
        {
            // Indexes through the slot list from 0, one icon per call, and WaitForNextPulsation
            // stops once it passes the end.
            GameObject icon = m_currentActionButtonPosition[m_currentIconPulse];
            // Scales the icon up by 1.25 over 0.1 s; OnUpComplete then divides the reached scale
            // by 1.25 over 0.25 s, which restores the original size.
            iTween.ScaleTo(icon, Utils.Hash("scale",icon.transform.localScale * 1.25f, "time", 0.1, "easetype",iTween.EaseType.linear,"oncomplete", "OnUpComplete", "oncompletetarget",base.gameObject, "oncompleteparams", icon));
            StartCoroutine(WaitForNextPulsation());
        }
        private void OnUpComplete(GameObject icon)
        {
            iTween.ScaleTo(icon, Utils.Hash("scale", icon.transform.localScale / 1.25f, "time", 0.25f,"easetype",iTween.EaseType.linear));
        }
        private IEnumerator WaitForNextPulsation()
        {
            yield return new WaitForSeconds(0.1f);
            ++m_currentIconPulse;
            if (m_currentIconPulse < m_currentActionButtonPosition.Count)
            {
                IconPulsation();
            }
        }
        
        [GEvents.EventHandler]
        private void OnTouchActionButtons(ActionTouch ev)
        {
            if (!m_startGame)
                return;
            // Blocks touches while a correct action's animation is still pending.
            if (m_currentAction != ActionTouch.ActionType.NONE)
                return;
            // Dims every button to half alpha and turns off its collider; only OnAnimationComplete
            // turns them back on.
            SetActionButtonState(false);
            switch (ev.TypeAction)
            {
                case ActionTouch.ActionType.DANCE:
                    // Raises the event named after the action, for example "DANCE_HIDE". DANCE and
                    // SOLE always play and collapse, but they leave m_currentAction at NONE.
                    Page.I.RaiseEventByName(ev.TypeAction.ToString() + "_HIDE");
                    CollapseActionButton(ev.Sender);
                    break;
                case ActionTouch.ActionType.SOLE:
                    Page.I.RaiseEventByName(ev.TypeAction.ToString() + "_HIDE");
                    CollapseActionButton(ev.Sender);
                    break;
                case ActionTouch.ActionType.STAKE:
                case ActionTouch.ActionType.LAUGH:
                case ActionTouch.ActionType.HIDE:
                    // A wrong STAKE, LAUGH or HIDE raises nothing here and leaves m_currentAction
                    // at NONE, so its completion goes to the bad branch.
                    if (m_currentTrueAction == ev.TypeAction)
                    {
                        m_currentAction = ev.TypeAction;
                        CollapseActionButton(ev.Sender);
                        Page.I.RaiseEventByName(m_currentAction.ToString() + "_HIDE");
                    }
                    break;
            }
        }

        [GEvents.EventHandler]
        private void OnAnimationComplete(ActionComplete ev)
        {

            // Trace: with the true action STAKE and a correct touch, both values are STAKE, so the
            // true action becomes LAUGH and the buttons return. After a DANCE touch, NONE differs
            // from STAKE, so the buttons return and OnBadAction fires.
            if (m_currentTrueAction == m_currentAction)
            {
                switch (m_currentTrueAction)
                {
                    case ActionTouch.ActionType.STAKE:
                        m_currentTrueAction = ActionTouch.ActionType.LAUGH;
                        m_currentAction = CActionButton.ActionTouch.ActionType.NONE;
                        Personage.SendMessage("SetCurrentTrueAction", m_currentTrueAction);
                        SetActionButtonState(true);
                        break;
                    case ActionTouch.ActionType.LAUGH:
                        m_currentTrueAction = ActionTouch.ActionType.HIDE;
                        m_currentAction = CActionButton.ActionTouch.ActionType.NONE;
                        Personage.SendMessage("SetCurrentTrueAction", m_currentTrueAction);
                        SetActionButtonState(true);
                        break;
                    case ActionTouch.ActionType.HIDE:
                        DisableAllButtons();
                        OnFinish.Raise(this.gameObject);
                        break;
                }
                // Raised for every correct answer, including the final HIDE after OnFinish.
                OnGoodAction.Raise(this.gameObject);
            }
            else
            {
                SetActionButtonState(true);
                OnBadAction.Raise(this.gameObject);
            }
            // Lets Personage accept its next action, after both good and bad results.
            Personage.SendMessage("ResetState");
        }

        private void CollapseActionButton(GameObject hiddenObject)
        {
            // Example with slots [A,B,C,D] and C hidden at index 2: A moves to B's spot and B to
            // C's, while D is tweened to its own spot and stays. The list becomes [A,B,D]. If
            // index is 0, nothing moves.
            int index = m_currentActionButtonPosition.IndexOf(hiddenObject);
            Dictionary<int, Vector3> objectToShift = new Dictionary<int, Vector3>();
            if (index != 0)
            {
                for (int i = 0; i < m_currentActionButtonPosition.Count; ++i)
                {
                    if (i > index)
                    {
                        objectToShift.Add(i, m_currentActionButtonPosition[i].transform.position);
                    }
                    else if (i < index)
                    {
                        objectToShift.Add(i, m_currentActionButtonPosition[i + 1].transform.position);
                    }
                }
            }

            foreach (int i in objectToShift.Keys)
            {
                iTween.MoveTo(m_currentActionButtonPosition[i], Utils.Hash("position", objectToShift[i], "time", 1f, "easetype",iTween.EaseType.easeOutQuad,"force_ignore_physics", true));
            }

            m_currentActionButtonPosition.Remove(hiddenObject);
        }

        private void SetActionButtonState(bool state)
        {
            foreach (GameObject button in ActionButtons)
            {
                // Null entries are skipped. Collapsed buttons are still in ActionButtons, so they
                // are re-enabled here too.
                if (button == null) continue;
      
                exSprite sprite = button.GetComponent<exSprite>();
                sprite.color = sprite.color.SetAlpha(state ? 1f : 0.5f);
                button.collider.enabled = state;
            }
        }

        private void DisableAllButtons()
        {
            foreach (GameObject button in ActionButtons)
            {
                button.SetActive(false);
            }
        }
}
