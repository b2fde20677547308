/*
 * Shows the offer to unlock the full game, either as the content of a standalone shop scene or as
 * a banner over the menu, and deactivates itself unless the purchase mode is FreeToPlay. Start
 * locks the buy button, waits for the product price, then wires the close, buy, restore,
 * no-connection and video buttons. Show refreshes the price and fades the panel in; Close releases
 * the window manager slot and fades it out. Purchase start and finish events lock and unlock the
 * buttons. In banner mode a tap that misses Background closes the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class PanelShop : Singleton<PanelShop> {
    /// <summary>
    /// Scene means the panel fills its own scene and leaves it by activating another scene; Banner
    /// means it is an overlay shown and hidden with fades.
    /// </summary>
    public enum PanelModeType
    {
        Scene,
        Banner,
    }

    public PanelModeType PanelMode = PanelModeType.Scene;
    public GameObject ButtonClose;
    public GameObject ButtonBuy;
    public GameObject ButtonBuyNoConnection;
    public GameObject ButtonRestore;
    public GameObject ButtonYoutube;
    public UILabel LabelPrice;
    /// <summary>
    /// Stays in the price label until a product description arrives; if none comes, the
    /// no-connection buttons appear instead.
    /// </summary>
    public string LoadingPriceText = "????";
    public string TitleNoConnection;
    public string MessageNoConnection;
    public GameObject InputBlocker;
    public GameObject Background;

    public FadeUiHelper FadeHelper;
    public float ShowPanelTime = 0.5f;

    protected override void OnAwake()
    {
        if( Singleton<GameInfo>.Instance.PurchaseMode != GameInfo.PurchaseModeType.FreeToPlay ) {
            // The object is made inactive in Awake, so its Start coroutine does not run.
            gameObject.SetActive( false );
        }
    }

    private void ActivateButtons( bool activate ) {
        // The restore button is touched only when it exists and is shown, since Start hides it
        // where restoring is not possible.
        if( ButtonRestore != null && ButtonRestore.activeSelf ) {
            ButtonRestore.GetComponent<UIButton>().isEnabled = activate;
        }
        LabelPrice.color = activate ? Color.white : Color.gray;
        ButtonClose.GetComponent<UIButton>().isEnabled = activate;
        ButtonBuy.GetComponent<UIButton>().isEnabled = activate;
    }

    [GEvents.EventHandler]
    void HandlePurchaseWasStarted( Tornevio.Purchase.PurchaseWasStarted ev ) {
        // Buttons are locked for the whole purchase so that close or buy cannot be pressed again
        // mid-purchase.
        ActivateButtons( false );
    }

    [GEvents.EventHandler]
    void HandlePurchaseWasFinished( Tornevio.Purchase.PurchaseWasFinished ev ) {
        // Buttons unlock whether the purchase failed or succeeded; only success leads on.
        ActivateButtons( true );
        if( ev.Success ) {
            switch( PanelMode ) {
            case PanelModeType.Scene:
                Page.ActivateScene action = new Page.ActivateScene( );
                // With FreeLevelsCount 3, for example, the event asks for scene index 4.
                action.SceneIndex = Singleton<GameInfo>.Instance.FreeLevelsCount + 1;
                GEvents.ActionEvent<Page.ActivateScene>.Call( action );
                break;
            case PanelModeType.Banner:
                Close();
                break;
            }
        }
    }

    void SetNoConnectionButtons( bool noConnection ) {
        // Without a no-connection button the normal buy button stays as it is, disabled since
        // Start if no price came.
        if( ButtonBuyNoConnection != null ) {
            ButtonBuyNoConnection.SetActive( noConnection );
            ButtonBuy.SetActive( !noConnection );
        }
    }
    
    IEnumerator UpdatePrice_Routine() {
        if( Singleton<Tornevio.Purchase.PurchaseManager>.Instance.PurchaseSupported ) {
            Tornevio.Purchase.Product product = null;

            // The product is set only by this callback; if the callback gives null, the branch
            // below treats it as no connection.
            yield return Singleton<GameInfo>.Instance.GetUnlockProductDescription( ( Tornevio.Purchase.Product p ) => {
                product = p;
            } );

            if( product != null ) {
                SetNoConnectionButtons( false );
                // Start disabled the buy button; it is enabled again only here, after a product
                // was found.
                ButtonBuy.GetComponent<UIButton>().isEnabled = true;
                LabelPrice.text = product.FormattedPrice;
            }
            else {
                SetNoConnectionButtons( true );
            }
        }
        else {
            SetNoConnectionButtons( true );
        }
    }

    // Use this for initialization
    IEnumerator Start () {
        // Start is a coroutine: the click handlers below are attached only after the price request
        // ends, so until then the buttons do nothing.
        if( PanelMode == PanelModeType.Scene ) {
            InputBlocker.SetActive( false );
        }
        UIButton buttonBuy = ButtonBuy.GetComponent<UIButton>( );

        if( ButtonRestore != null ) {
            ButtonRestore.SetActive( Singleton<Tornevio.Purchase.PurchaseManager>.Instance.CanRestoreTransactions );
        }

        buttonBuy.isEnabled = false;
        LabelPrice.text = LoadingPriceText;
        yield return StartCoroutine( UpdatePrice_Routine() );

        // In Scene mode closing means activating scene 0; in Banner mode it is a fade-out.
        UIEventListener.Get( ButtonClose ).onClick += ( GameObject _ ) => {
            switch( PanelMode ) {
            case PanelModeType.Scene:
                Page.ActivateScene action = new Page.ActivateScene( );
                action.SceneIndex = 0;
                GEvents.ActionEvent<Page.ActivateScene>.Call( action );
                break;
            case PanelModeType.Banner:
                Close();
                break;
            }
        };

        // Buying runs only after parental control passes, and the statistics event name records
        // whether it came from the banner or the scene.
        UIEventListener.Get( ButtonBuy ).onClick += ( GameObject _ ) => {
            Singleton<GameInfo>.Instance.ProcessParentalControl(
                ( bool isOk ) => {
                    if( isOk ) {
                        if( PanelMode == PanelModeType.Banner ) {
                            Singleton<StatManager>.Instance.SimpleEvent( "MenuShopBuy" );
                        }
                        else {
                            Singleton<StatManager>.Instance.SimpleEvent( "SceneShopBuy" );
                        }
                        Singleton<GameInfo>.Instance.UnlockGame( );
                    }
                } );
        };

        if( ButtonBuyNoConnection != null ) {
            UIEventListener.Get( ButtonBuyNoConnection ).onClick += ( GameObject _ ) => {
                Singleton<UserNotifications>.Instance.ShowSimpleNotification( TitleNoConnection, MessageNoConnection, "Ok" );
            };
        }

        if( PanelMode == PanelModeType.Banner ) {
            // In Banner mode ButtonRestore must be assigned, as it is used here without a null
            // check.
            UIButton buttonRestore = ButtonRestore.GetComponent<UIButton>();
            buttonRestore.isEnabled = Singleton<Tornevio.Purchase.PurchaseManager>.Instance.CanRestoreTransactions;
            
            UIEventListener.Get( ButtonRestore ).onClick += ( GameObject _ ) => {
                Singleton<GameInfo>.Instance.ProcessParentalControl(
                    ( bool isOk ) => {
                        if( isOk ) {
                            Singleton<StatManager>.Instance.SimpleEvent( "MenuShopRestore" );
                            string unlockProduct = Singleton<GameInfo>.Instance.GetUnlockProductId();

                            // Restore runs only when an unlock product id exists.
                            if (!string.IsNullOrEmpty(unlockProduct)) 
                            {
                                Singleton<GameInfo>.Instance.RestoreGameUnlock();
                            }
                        }
                    } );
            };
        }
        else {
            // In Scene mode ButtonYoutube must be assigned.
            UIEventListener.Get( ButtonYoutube ).onClick += ( GameObject _ ) => {
                GameInfo.OpenYoutubeAd();
            };
        }

        if( FadeHelper != null ) {
            UIPanel panel = gameObject.GetComponent<UIPanel>();
            // The panel starts fully transparent and then follows the fade value; IsVisible reads
            // this alpha. With no FadeHelper the alpha is left untouched.
            panel.alpha = 0.0f;

            FadeHelper.OnFade += ( float a ) => {
                panel.alpha = a;
            };
        }

        // The scene-shown statistics event is sent only when the loaded level is the shop scene.
        if( Application.loadedLevelName == Singleton<GameInfo>.Instance.Scene_Shop ) {
            Singleton<StatManager>.Instance.SimpleEvent( "ShopSceneShowed" );
        }
    }

    void SetVisible( bool visible ) {
        // Fading works only in Banner mode, and there FadeHelper must be set.
        if( PanelMode != PanelModeType.Banner ) {
            Debug.LogWarning( Logs.Fmt( "Can't use PanelShop.SetVisible( {0} ), when it used is standalone scene", visible ) );
            return;
        }

        if( visible ) {
            // The fade takes 0.8 of ShowPanelTime, so 0.4 s with the default 0.5.
            FadeHelper.FadeIn( ShowPanelTime * 0.8f );
        }
        else {
            FadeHelper.FadeOut( ShowPanelTime * 0.8f );
        }
    }

    public void Show() {
        // If the window manager refuses to open this panel, nothing is shown and no statistics
        // event is sent.
        if( !Singleton<OpenedWindowManager>.Instance.OpenWindow( this, true ) ) {
            return;
        }
        if( PanelMode == PanelModeType.Banner ) {
            Singleton<StatManager>.Instance.SimpleEvent( "ShopMenuShowed" );
        }
        StartCoroutine( Show_Routine() );
    }

    IEnumerator Show_Routine() {
        // The price is refreshed before the panel appears, so fading in waits for the product
        // request.
        yield return StartCoroutine( UpdatePrice_Routine() );
        SetVisible( true );
    }

    public void Close() {
        // The cast to object compares references; the window is released only if this panel is the
        // current one.
        if( ( PanelMode == PanelModeType.Banner ) && ( Singleton<OpenedWindowManager>.Instance.CurrentWindow == (object)this ) ) {
            Singleton<OpenedWindowManager>.Instance.CloseWindow( this );
        }
        
		SetVisible( false );
    }

    [GEvents.EventHandler]
    void HandleParentalControlUiShowed( ParentalControlUiShowed ev ) {
        if( PanelMode == PanelModeType.Scene ) {
            // The blocker is shown in Scene mode only while the parental control UI is up, which
            // stops taps on the panel behind it.
            InputBlocker.SetActive( ev.Showed );
        }
    }

    /// <summary>
    /// This becomes true as soon as a fade-in starts and stays true until a fade-out reaches zero.
    /// </summary>
    public bool IsVisible { get { return gameObject.GetComponent<UIPanel>().alpha > 0.0f; } }

    [GEvents.EventHandler]
    void HandleTouchBegan( InputEvents.TouchBegan ev ) {
        if( !IsVisible ||
            ( PanelMode != PanelModeType.Banner ) ||
            ( Background == null )
            ) {
            return;
        }
        UICamera guiCamera = UICamera.FindCameraForLayer( LayerMask.NameToLayer( "Gui 2D" ) );
        if( guiCamera == null ) {
            Debug.LogWarning( "Can't find camera for Gui 2D layer" );
            return;
        }
        Camera gCamera = guiCamera.camera;
        Ray ray = gCamera.ScreenPointToRay( ev.Position );
        // RaycastAll returns every collider on the ray, so a tap on a button lying over Background
        // still finds Background and keeps the panel open.
        RaycastHit[ ] hits = Physics.RaycastAll( ray );
        bool isCloseAction = true;
        foreach (RaycastHit hit in hits) {
            if( hit.collider.gameObject == Background ) {
                isCloseAction = false;
                break;
            }
        }
        // A tap that hits nothing, or only colliders other than Background, counts as a tap
        // outside and closes the panel.
        if( isCloseAction ) {
            Close();
        }
    }

    [GEvents.EventHandler]
    void HandleGameUnlocked( GameInfo.GameUnlocked ev ) {
        // Unlocking by any path closes the panel; in Scene mode SetVisible then only logs a
        // warning.
        Close();
    }
}
