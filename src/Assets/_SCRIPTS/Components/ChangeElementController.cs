/*
 * Lets the player cycle through the variants of five body parts and tracks whether each part now
 * shows a true variant. Start shuffles each part's list under keys 0 to 4 and picks a random false
 * variant for each part as its start. It then tints those starting elements white. ElementLeft and
 * ElementRight wrap around the current part's list, hide the old element, show the new one and
 * raise transition events. ChangeCurrentPart stores the current index before switching parts, so
 * each part remembers its selection.
 */
using UnityEngine;
using System.Collections.Generic;

[ComponentDescriptionAttribute(Name = "Change Element Controller", WorkingScene = "scene-06")]
public class ChangeElementController : ComponentBase
{
    public EventPoint OnShowElement;
    public EventPoint OnHideElement;
    public EventPoint OnTrueElement;
    public EventPoint OnFalseElement;
    public EventPoint OnElementSelect;
    public EventPoint OnElementSetup;

    #region fields
    public List<BodyElementData> Head;
    public List<BodyElementData> Wing;
    public List<BodyElementData> Body;
    public List<BodyElementData> Foot;
    public List<BodyElementData> Tail;

    /// <summary>
    /// Key order differs from the field order: Body is key 1 and Wing is key 2.
    /// </summary>
    private Dictionary<int, List<BodyElementData>> m_dictElements;
    private int m_currentPart;
    private bool m_headActivate = false;
    private int m_currentElement;
    private List<BodyElementData> m_currentElementList;
    /// <summary>
    /// All parts start false because every starting element is chosen from the false variants.
    /// </summary>
    private List<bool> m_partState; // 0 - head, 1 - body, 2 - wing, 3 - foot, 4 - tail
    private List<int> m_elementByPart;
    #endregion

    public ChangeElementController()
    {
        OnShowElement = new EventPoint();
        OnHideElement = new EventPoint();
        OnTrueElement = new EventPoint();
        OnFalseElement = new EventPoint();
        OnElementSelect = new EventPoint();
        OnElementSetup = new EventPoint();

        m_dictElements = new Dictionary<int, List<BodyElementData>>();
        // Stays -1 only before Start; the >= 0 check in the cycling methods skips hiding while it
        // is unset.
        m_currentElement = -1;
        m_partState = new List<bool>() { false, false, false, false, false };
        m_elementByPart = new List<int>();
    }

    private void Start()
    {
        m_dictElements.Add(0, Head.PermutateList());
        m_dictElements.Add(1, Body.PermutateList());
        m_dictElements.Add(2, Wing.PermutateList());
        m_dictElements.Add(3, Foot.PermutateList());
        m_dictElements.Add(4, Tail.PermutateList());

        for (int i = 0; i < m_dictElements.Count; ++i )
        {
            // Collects the indices of false variants in the shuffled list. A part needs at least
            // one false entry, or indexing an empty list throws.
            List<int> falseVariant = new List<int>();
            List<BodyElementData> part = m_dictElements[i];
            for (int j = 0; j < part.Count; ++j )
            {
                if (!part[j].isTrue)
                    falseVariant.Add(j);
            }
            // The integer Random.Range excludes its upper bound, so any false index can be chosen.
            m_elementByPart.Add(falseVariant[Random.Range(0, falseVariant.Count)]);
        }

       // m_currentPart starts at 0, so head is the first part selected.
       m_currentElement =  m_elementByPart[m_currentPart];
       m_currentElementList = m_dictElements[m_currentPart];

       for (int i = 0; i < m_elementByPart.Count; ++i )
       {
           exSprite[] ess = m_dictElements[i][m_elementByPart[i]].Element.GetComponentsInChildren<exSprite>();
           foreach (exSprite es in ess)
           {
               es.color = Color.white;
           }
       }
    }

    private void ChangeCurrentPart(int part)
    {
        // Saves the shown index for the part being left, so returning to it resumes there.
        m_elementByPart[m_currentPart] = m_currentElement;
        m_currentPart = part;
        m_currentElementList = m_dictElements[m_currentPart];
        m_currentElement = m_elementByPart[m_currentPart];
    }

    private void ElementLeft()
    {
        // Once every part is true, all cycling is ignored.
        if (!m_partState.Contains(false)) return;
        int newElement = m_currentElement - 1;
        // Wraps: moving left from index 0 goes to the last variant.
        if (newElement < 0)
        {
            newElement = m_currentElementList.Count - 1;
        }
        if (m_currentElement >= 0)
        {
            OnHideElement.Raise(m_currentElementList[m_currentElement].Element);
        }

        BodyElementData element = m_currentElementList[newElement];
        OnShowElement.Raise(element.Element);

        // Events fire only when the part's state changes. Example: the part was false and a true
        // variant appears, so OnTrueElement fires. True to false fires OnFalseElement, and false
        // to false fires neither. OnElementSelect fires every time.
        if (element.isTrue && !m_partState[m_currentPart])
        {
            OnTrueElement.Raise(this.gameObject);
        }
        else if (!element.isTrue && m_partState[m_currentPart])
        {
            OnFalseElement.Raise(this.gameObject);
        }
        OnElementSelect.Raise(this.gameObject);

        m_partState[m_currentPart] = element.isTrue;
        m_currentElement = newElement;
    }

    private void ElementRight()
    {
        if (!m_partState.Contains(false)) return;
        int newElement = m_currentElement+1;
        // Wraps: moving right from the last variant goes back to index 0.
        if (newElement == m_currentElementList.Count)
        {
            newElement = 0;
        }
        if (m_currentElement >= 0)
        {
            OnHideElement.Raise(m_currentElementList[m_currentElement].Element);
        }

        BodyElementData element = m_currentElementList[newElement];
        OnShowElement.Raise(element.Element);

        if (element.isTrue && !m_partState[m_currentPart])
        {
            OnTrueElement.Raise(this.gameObject);
        }
        else if (!element.isTrue && m_partState[m_currentPart])
        {
            OnFalseElement.Raise(this.gameObject);
        }
        OnElementSelect.Raise(this.gameObject);

        m_partState[m_currentPart] = element.isTrue;
        m_currentElement = newElement;            
    }

    private void ElementSetup()
    {
        OnElementSetup.Raise(this.gameObject);
    }

    [System.Serializable]
    public class BodyElementData
    {
        public GameObject Element;
        public bool isTrue;
    }

}
