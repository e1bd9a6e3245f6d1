/*
 * Message dialog reusing ScreenB1e1Script's behavior entirely, adding nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ScreenB1e2Script : ScreenB1e1Script{


}
