/*
 * Raises OnKey and logs once in the frame the configured key goes down.
 */
using UnityEngine;

[ComponentDescription(Name = "Input Key")]
public class CInputKeyListener : ComponentBase
{
    public EventPoint OnKey = new EventPoint();
    public KeyCode Key = KeyCode.F4;

    private void Update()
    {
        // GetKeyDown is true only in the frame of the press, so holding the key raises once.
        if ( Input.GetKeyDown( Key ) )
        {
            OnKey.Raise( gameObject );
            Debug.Log( "KEY !" );
        }
    }

}
