using System;
using System.Collections.Generic;
using UnityEngine;

///Компонент CardController успохляет логикой для карточек

[ComponentDescription(Name = "Card Controller", WorkingScene = "scene-11")]
public class CardController : ComponentBase
{
    public HelpPointData HelpPoints;
    [SerializeField] public List<GameObject> Cards;
    [SerializeField] public List<Transform> Positions;

    public EventPoint OnTrue = new EventPoint();
    public EventPoint OnFalse = new EventPoint();
    public EventPoint OnCardActive = new EventPoint();

    private GameObject m_currentCard;
    private CardLogic.CardType m_currentCardType = CardLogic.CardType.NONE;
    private bool m_waitForTwoCard;
    private List<GameObject> m_currentSet = new List<GameObject>();
    private List<Transform> m_currentPositions = new List<Transform>();

    void Start ()
    {
        //Randomly distribute the cards
        //Random deployment of cards
        m_currentPositions.AddRange(Randomizer.PermutateList(Positions));
        // Positions needs at least as many entries as Cards. Each card takes a distinct slot from
        // the shuffled list.
        for (int i = 0; i < Cards.Count; i++)
        {
            GameObject go = Cards[i];
            go.transform.position = m_currentPositions[i].position;
        }
        // m_currentSet holds only cards still in play. Matched pairs are removed from it.
        m_currentSet.AddRange(Cards);
        UpdateHelpPoint();
    }
    
    //Открываем карточки
    //Opening of the cards

    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        foreach (GameObject card in Cards)
        {
            // Cards become touchable only after the teller finishes.
            card.collider.enabled = true;
            iTween.PunchRotation(card, Utils.Hash(
                "amount",new Vector3(0,0,UnityEngine.Random.Range(-50,50)),
                "time", 1.5f, 
                "easetype",iTween.EaseType.easeOutElastic));
        }

    }

    /// <summary>
    /// Срабатывает, если карточку нажали
    /// </summary>
    /// 
    void CardActive(GameObject go)
    {
        // This is raised on every press, both the first and the second of a pair.
        OnCardActive.Raise(gameObject);

        // A null m_currentCard means no card is open yet. The same card can't be pressed twice
        // because Show disables its collider.
        if (m_currentCard == null)
        {
            //если это первое нажатие - делаем карточку текущей
            //if it is the first press - make the card a current
            m_currentCard = go;
            m_currentCardType = m_currentCard.GetComponent<CardLogic>().Card;
        }
        else
        {
            //срабатывает после второго нажатия на карточку  
            //when the second press card
            CardLogic.CardType type = go.GetComponent<CardLogic>().Card;
            //если карточки одинаковые
            //if card the same
            if (type == m_currentCardType)
            {

                //выводим карточки из игры
                //we remove the card from the game
                SetCardState(false); //Запрещаем обрабатывать карточку

                // The delay lets the second card's flip be seen. Colliders stay off meanwhile, so
                // no third press arrives while m_currentCard is still set.
                Utils.DoWithDelay(this, 0.85f, () =>
                {
                    go.SendMessage("Remove");
                    m_currentCard.SendMessage("Remove");

                    // The removed cards leave the set before SetCardState(true), so they stay
                    // untouchable.
                    m_currentSet.Remove(go);
                    m_currentSet.Remove(m_currentCard);
                    UpdateHelpPoint();

                    SetCardState(true);//Разрешаем обрабатывать карточку
                    m_currentCard = null;
                    OnTrue.Raise(gameObject);
                });
            }
            else
            {
                //если пара карточек не одинаковая - переворачиваем их
                //если пауза сигнал перевернуть - отключаем колайдеры
                SetCardState(false);

                Utils.DoWithDelay(this, 0.85f, () =>
                {
                    go.SendMessage("Hide");
                    m_currentCard.SendMessage("Hide");

                    // This re-enables every remaining card. Each hidden card also re-enables its
                    // own collider when its Hide tween completes.
                    SetCardState(true);
                    m_currentCard = null;
                    OnFalse.Raise(gameObject);
                });
            }
        }
    }

    //Turn on / off the processing of cards
    void SetCardState(bool state)
    {
        foreach (GameObject card in m_currentSet)
        {
            card.collider.enabled = state;
        }
    }

    void UpdateHelpPoint()
    {
        // An empty set means all pairs are gone, and the help points are left where they were.
        if (m_currentSet.Count > 0)
        {
            GameObject first = m_currentSet[0];
            GameObject second = null;
            CardLogic.CardType type = first.GetComponent<CardLogic>().Card;

            // The loop looks for a card matching the first remaining one. The help points then
            // mark that pair.
            for (int i = 1; i < m_currentSet.Count; i++)
            {
                second = m_currentSet[i];
                if (type == second.GetComponent<CardLogic>().Card)
                    break;
            }

            HelpPoints.SetPointPosition(0,first.transform.position);
            HelpPoints.SetPointPosition(1,second.transform.position);
        }
    }
}
