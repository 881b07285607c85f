/*
 * Shared tuning values and strings. The fields are static but not readonly or const, so any code
 * can change them at runtime. PREF_GAMEPROGRESS is the PlayerPrefs key that GameProgress saves
 * under and loads from.
 */
using UnityEngine;

public static class Constant {
    public static int TIME_INCREASE_LIVE = 300;
    public static int MAX_LIVE = 20;
    public static int REVIVE_COST = 3;
    public static float COINT_TO_SCORE = 120f;
    public static Vector2[] LIVES_COST_REWARD = { new Vector2(0f, 2f), new Vector2(15f, 5f), new Vector2(29f, 10f), new Vector2(55f, 20f) };
    public static int[] COINS_COST_REWARD = { 3, 20, 105, 220, 500 };
    public static string PREF_GAMEPROGRESS = "gameprogress";
    public static int TIME_REMIND = 86400;
    public static string[] REMIND_SENTENCES = { "Hello! How are you today? Let play a song now", "Free coins is waiting for you. Hurry up!!!", "Let the music heal your soul. Let the music take control. Let the music give you the power to move any mountain. Let's play Touch Piano" };
}
