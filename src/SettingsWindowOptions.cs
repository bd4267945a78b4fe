/*
 * Empty options type for the settings window; it adds nothing to the base options.
 */
using UnityEngine;
using TMPro;

public class SettingsWindowOptions : ClosableWindowOptions
{

}
