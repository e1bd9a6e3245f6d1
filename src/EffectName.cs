/*
 * Named string keys for screen and character transition effects; the two arrays group the fade and
 * slide names used to switch characters off and on.
 */
using UnityEngine;

public class EffectName
{
    public static string BLACK_OUT = "blackout";
    public static string WHITE_OUT = "whiteout";

    public static string FADE_OUT = "fadeout";
    public static string FADE_IN = "fadein";
    public static string SLIDE_OUT = "slideout";
    public static string SLIDE_IN = "slidein";

    public static string[] TURN_OFF_CHARACTER = { FADE_OUT, SLIDE_OUT};
    public static string[] TURN_ON_CHARACTER = { FADE_IN, SLIDE_IN };
}
