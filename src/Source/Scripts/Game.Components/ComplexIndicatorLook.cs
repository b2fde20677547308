/*
 * Groups the radial and zone look settings that ComplexIndicator reads through its IndicatorLook
 * reference.
 */
using UnityEngine;

public class ComplexIndicatorLook : MonoBehaviour
{
	public RadialProgressIndicatorLook.LookSettings RadialIndicatorLook = new RadialProgressIndicatorLook.LookSettings();
	public ActiveZoneIndicatorLook.LookSettings ZoneIndicatorLook = new ActiveZoneIndicatorLook.LookSettings();
}
