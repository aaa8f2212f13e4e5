/*
 * Shared tuning values for GameController and AdsController: shop price, ship fall speed range, ad
 * unit IDs, deaths per interstitial and coins per rewarded video.
 */
using UnityEngine;

public static class Constants
{
    public static int PIRATE_PRICE = 100;

    public static float SHIP_MIN_FALL_SPEED = 3.5f;
    public static float SHIP_MAX_FALL_SPEED = 6;

    public static string ADMOB_INTERSTITIAL_ID = "ADMOB_INTERSTITIAL_ID_PLACEHOLDER";
    public static string ADMOB_REWARDED_VIDEO_ID = "ADMOB_REWARDED_VIDEO_ID_PLACEHOLDER";

    public static int SHOW_INTERSTITIAL_AT = 2;

    public static int REWARDED_VIDEO_COIN = 50;
}
