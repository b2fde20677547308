/*
 * On Start in fixed-price mode, sets the object's visibility from enabledInFixed and moves it to
 * positionInFixed in x and y, keeping z; any other mode applies only enabledInFreemium.
 */
using UnityEngine;

public class FixedVersion : MonoBehaviour 
{
    public Vector3 positionInFixed;
    public bool enabledInFixed = true;
    public bool enabledInFreemium = true;

    private void Start()
    {
        bool isFixed = Singleton<GameInfo>.Instance.PurchaseMode == GameInfo.PurchaseModeType.FixedPrice;
        if (isFixed)
        {
            gameObject.SetActive(enabledInFixed);
            transform.position = new Vector3(positionInFixed.x, positionInFixed.y, transform.position.z);
        }
        else
        {
            gameObject.SetActive(enabledInFreemium);
        }
    }
}
