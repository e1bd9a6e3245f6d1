/*
 * Static settings shared across screens: the server host and the upload paths built from it,
 * animator trigger names and timings, password and ID length limits, heart and episode limits, and
 * the reference screen size. Every field is a mutable static rather than a const.
 */
using UnityEngine;

public class Constants
{
  public static string HOST = "http://203.0.113.10:3000";
  /// <summary>
  /// This path is built once when the class initializes, so a later change to HOST updates neither
  /// it nor SOUND_RESOURCE_PATH.
  /// </summary>
  public static string IMAGE_RESOURCE_PATH = Constants.HOST + "/uploads/images/";
  public static string SOUND_RESOURCE_PATH = Constants.HOST + "/uploads/sounds/";
  public static string UUID = string.Empty;
  public static string ACCESS_TOKEN_KEY = "accessToken";
  public static string NULL = "null";

  public static string ANIMATION_APPEAR = "Appear";
  public static string ANIMATION_DIS_APPEAR = "Disappear";
  public static float ANIMATION_DIS_APPEAR_TIME = 0.42f;
  public static string ANIMATION_SCROLL_ON = "On";
  public static string ANIMATION_SCROLL_OFF = "Off";
  public static float TIME_TO_CLOSE_SCROLL = 0.6f;

  public static int MIN_LENGTH_PASSWORD = 6;
  public static int MAX_LENGTH_PASSWORD = 10;

  public static int MIN_LENGTH_ID = 6;
  public static int MAX_LENGTH_ID = 10;

  /// <summary>
  /// The cast comes before the division so the result is a fraction; integer 1 / 3 would give 0.
  /// </summary>
  public static float HEART_1_PER_3 = (float)1 / 3;
  public static float HEART_2_PER_3 = (float)2 / 3;

  public static int MAX_HEART = 5;
  public static int MAX_WATCH_VIDEO_PER_DAY = 15;
  public static int IPX_SCREEN_HEIGHT = 2436;

  public static int MAX_STORY_IN_EPISODE = 50;
  public static int MAX_EPISODE = 5;
  public static int STORY_ID_BEGIN_IN_EPISODE = 1;

  public static int HAPPY_ENDING_SCORE = 20;
  public static int MAX_CHARACTER_HEIGHT = 1766;

  public static Vector2 REFERENCE_SCREEN = new Vector2(1080, 1920);
  public static float SCALER = 0.5f;
}
