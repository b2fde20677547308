/*
 * When Touched is invoked, raises RateApplicationControl.DoRateApp with RateState set to this
 * button's RateType.
 */
using UnityEngine;

public class RateAppButton : MonoBehaviour
{
    public RateApplicationControl.AppRateState RateType;

    void Touched()
    {
        RateApplicationControl.DoRateApp ev = new RateApplicationControl.DoRateApp();
        ev.RateState = RateType;
        GEvents.ActionEvent<RateApplicationControl.DoRateApp>.Call(ev);
    }
}
