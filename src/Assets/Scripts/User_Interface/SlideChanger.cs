using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Компонент чанджер отвечает за смену текстур
/// </summary>
public class SlideChanger : MonoBehaviour {
    public List<Texture> SlideTextures;
    public float SlideShowTime = 4.0f;
    public float SlideCrossfadeTime = 1.0f;

    public UITexture Texture1;
    public UITexture Texture2;

    // Use this for initialization
    void Start () {
        Texture1.gameObject.SetActive( true );  //enable Textures
        Texture2.gameObject.SetActive( true );

        Texture1.alpha = 1.0f;  //set current texture is visible
        Texture2.alpha = 0.0f;  //set next texture is hide

        StartCoroutine( Update_Routine() );
    }

    //циклический перебор текстур массива
    IEnumerator< Texture > GetNextSlideTexture() {
        int slideIndex = 0;
        while( true ) {
            yield return SlideTextures[ slideIndex ];
            // The index wraps to 0 after the last texture. SlideTextures needs at least one entry,
            // and a single texture is shown on both layers.
            if( ++slideIndex == SlideTextures.Count ) {
                slideIndex = 0;
            }
        }
    }

    //выбор видимых текстур, плавное отображение, чередование текстур для смены.
    IEnumerator Update_Routine() {
        IEnumerator< Texture > slideEnumerator = GetNextSlideTexture();

        // Each call advances the endless enumerator by one texture.
        Func< Texture > getNextSlide = () => {
            slideEnumerator.MoveNext( );
            return slideEnumerator.Current;
        };

        UITexture visibleSlide = Texture1;
        UITexture nextSlide = Texture2;

        visibleSlide.mainTexture = getNextSlide();      //take next texture
        nextSlide.mainTexture = getNextSlide();         //set next texture

        bool isActive = true;
        // The loop runs until the coroutine stops, for example when the object is disabled.
        while( isActive ) {
            // One slide lasts SlideShowTime plus SlideCrossfadeTime: 4 + 1 = 5 s by default.
            yield return new WaitForSeconds( SlideShowTime );        //waiting time

            yield return StartCoroutine( MotionHelper.ChangeLinear( 0.0f, 1.0f, SlideCrossfadeTime, null, ( float a ) => {
                visibleSlide.alpha = 1.0f - a;
                nextSlide.alpha = a;
            } ) );
            // The layers swap roles. The now-hidden one, at alpha 0, receives the next texture
            // while invisible.
            UITexture temp = visibleSlide;
            visibleSlide = nextSlide;
            nextSlide = temp;

            nextSlide.mainTexture = getNextSlide();
        }
    }
}
