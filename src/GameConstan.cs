/*
 * Keeps the player's coin, gem and heart totals in PlayerPrefs under fixed keys; each Add method
 * reads the stored total, which is 0 if unset, adds the amount and writes the sum back.
 */
using UnityEngine;

public class GameConstan
{
    // The PlayerPrefs keys of the player's totals.
    public const string COIN = "Coin";
    public const string GEM = "Gem";
    public const string HEART = "Heart";

    public static void AddCoin(int amount)
    {
        PlayerPrefs.SetInt(COIN, PlayerPrefs.GetInt(COIN) + amount);
    }

    public static void AddGem(int amount)
    {
        PlayerPrefs.SetInt(GEM, PlayerPrefs.GetInt(GEM) + amount);
    }

    public static void AddHeart(int amount)
    {
        PlayerPrefs.SetInt(HEART, PlayerPrefs.GetInt(HEART) + amount);
    }
}
