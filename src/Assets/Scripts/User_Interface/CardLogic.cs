/*
 * Sets up one card of the memory game: on Start it adds a touchable component whose touch sends
 * Touch to this card and CardActive, with a card object, to the Controller object. Show turns the
 * card face up and switches off its collider; Hide turns it back and switches the collider on
 * again when the rotation ends. CardController calls Hide and Remove by message name, and Remove
 * plays a pulse and a fade before deactivating the card.
 */
using UnityEngine;


/// <summary>
/// Компонент логики одной карточки.
/// 
/// Для каждой карточки прописывается его номер и контроллер.
/// Оба параметра устанавливаются в редакторе
/// </summary>

[ComponentDescription(Name = "Card Logic",WorkingScene = "scene-11")]
public class CardLogic : ComponentBase {

	/// <summary>
	/// CardController treats two cards as a pair when this value is equal.
	/// </summary>
	public CardType Card;
	/// <summary>
	/// Receives the CardActive message; because RequireReceiver is set, the object must have a
	/// method of that name.
	/// </summary>
	public GameObject Controller;
	
	/// <summary>
	/// Rotations given to iTween.RotateTo for the face-up and face-down states.
	/// </summary>
	public Vector3 OpenRotation;
	public Vector3 CloseRotation;

	public EventPoint OnRemove = new EventPoint();

	/// <summary>
	/// The actions are added in this order, so in the touch's action list the card's own Touch
	/// message comes before the controller's CardActive.
	/// </summary>
	private void Start () {
		var touch = gameObject.AddComponent<CTouchable>();

		var action1 = gameObject.AddComponent<ActionUnityMessage>();
		action1.MethodName = "Touch";
		action1.Options = SendMessageOptions.RequireReceiver;
		touch.OnTouch.AttachedActions.Add(action1);
		
		var action2 = gameObject.AddComponent<ActionUnityMessage>();
		action2.MethodName = "CardActive";
		action2.Options = SendMessageOptions.RequireReceiver;
		// CardActive(GameObject) reads CardLogic from the object it receives, so that object must
		// be a card.
		action2.ParamType = ActionUnityMessage.ParameterType.Object;
		action2.TargetObject = Controller;
		touch.OnTouch.AttachedActions.Add(action2);

	    var scaleAction = gameObject.AddComponent<ActionPulsationSprite>();
	    scaleAction.ScaleValue = 1.1f;
	    scaleAction.UpTime = 0.1f;
	    scaleAction.DownTime = 0.25f;
	    // The pulse and the 0.5 s fade both hang on OnRemove and start together; the deactivation
	    // is chained to the fade's OnDone, so the card vanishes only after it is fully
	    // transparent.
	    OnRemove.AttachedActions.Add(scaleAction);

	    var colorAction = gameObject.AddComponent<ActionChangeColor>();
	    colorAction.TargetColor = Utils.Transparent;
	    colorAction.TargetTime = 0.5f;
	    OnRemove.AttachedActions.Add(colorAction);

	    var offAction = gameObject.AddComponent<ActionChangeActive>();
	    offAction.Activate = false;
	    colorAction.OnDone.AttachedActions.Add(offAction);
	}

    //Переворачиваем карточку
    /// <summary>
    /// Open the card
    /// </summary>
    private void Touch()
    {
        Show();
    }

    private void Show()
    {
        // With the collider off, tapping an open card cannot send CardActive again; it comes back
        // through OnHideComplete or the controller's SetCardState.
        collider.enabled = false;
        iTween.RotateTo(gameObject, Utils.Hash(
        "rotation", OpenRotation,
        "time", 1.25f,
        "easetype", iTween.EaseType.easeOutElastic,
        "force_ignore_physics", true));
    }

    
/// <summary>
/// close the card
/// </summary>
    private void Hide()
    {
        // The oncomplete key makes iTween call OnHideComplete by name once the 1.25 s turn ends,
        // so the card takes taps again only when it is face down.
        iTween.RotateTo(gameObject, Utils.Hash(
            "rotation", CloseRotation,
            "time", 1.25f,
            "easetype", iTween.EaseType.easeOutElastic,
            "oncomplete", "OnHideComplete",
            "force_ignore_physics", true));
    }

    private void Remove()
    {
        OnRemove.Raise(gameObject);
    }

    private void OnHideComplete()
    {
        collider.enabled = true;
    }

    //Все возможные карточки (детали)
    /// <summary>
    /// All possible cards (parts)
    /// </summary>
    public enum CardType
    {
        I,
        II,
        III,
        IV,
        NONE
    };
}
