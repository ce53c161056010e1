// The start: does the engine's part for one screen of the game and no more. It builds the screen's scene, runs frames,
// prints the screen's texts before and after the store answers, then clicks each button that the arguments name.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds what Build made so that Click and Print can reach it; Build sets exactly one of shop and
/// offer, and Click and Print both choose their path by testing shop against null.
/// </summary>
public class ExampleScene
{
    /// <summary>
    /// The first six names index the shop's text arrays, so arrayPriceText[1] is the text named
    /// "3000CoinsPrice"; btnBuyStarterPack, the seventh, gets a button but no text pair.
    /// </summary>
    static readonly string[] shopButtons = { "500Coins", "3000Coins", "6000Coins", "juniorpack", "masterpack", "sounspack", "btnBuyStarterPack" };
    static readonly string[] offerButtons = { "ButtonBuy", "btnBuyStarterPack" };

    public IAPManager shop;
    public IAPManagerBuyLife offer;
    public TopBarMap topBar;
    public GameManage gameManage;
    /// <summary>
    /// Click looks buttons up here by name, so only the names of the screen that was built can be
    /// clicked.
    /// </summary>
    public readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

    // screen: "shop" (IAPManager) or "offer" (IAPManagerBuyLife); the level's win and lose panels start hidden.
    public static ExampleScene Build(string screen)
    {
        ExampleScene scene = new ExampleScene();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // The sound, top bar, panels and GameLost are added before either store manager, so their
        // Awake has already set each static instance by the time any message of the manager runs.
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        // These fields are assigned after AddComponent, so they are still null while this object's
        // own Awake runs.
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.buttonClick = new AudioClip { name = "button_click" };
        sound.buyIAP = new AudioClip { name = "buy_iap" };

        scene.topBar = new GameObject("TopBarMap").AddComponent<TopBarMap>();
        scene.topBar.heartText = NewText("HeartText");

        scene.gameManage = new GameObject("GameManage").AddComponent<GameManage>();
        // Both panels start hidden; the tests show one of them before a click to set up a won or a
        // lost level.
        scene.gameManage._gameWin = new GameObject("GameWin");
        scene.gameManage._gameWin.SetActive(false);
        scene.gameManage._gameLose = new GameObject("GameLose");
        scene.gameManage._gameLose.SetActive(false);
        new GameObject("GameLost").AddComponent<GameLost>();

        foreach (string name in screen == "shop" ? shopButtons : offerButtons)
        {
            scene.buttons[name] = new GameObject(name);
        }
        if (screen == "shop")
        {
            scene.shop = new GameObject("IAPManager").AddComponent<IAPManager>();
            // Sized six to match the first six shopButtons; Print reads all six slots, so each
            // must hold a Text.
            scene.shop.arrayCurrencyText = new Text[6];
            scene.shop.arrayPriceText = new Text[6];
            for (int i = 0; i < 6; i++)
            {
                scene.shop.arrayCurrencyText[i] = NewText(shopButtons[i] + "Currency");
                scene.shop.arrayPriceText[i] = NewText(shopButtons[i] + "Price");
            }
        }
        else
        {
            scene.offer = new GameObject("PanelOffer").AddComponent<IAPManagerBuyLife>();
            scene.offer.lifePrice = NewText("LifePrice");
            scene.offer.lifeCurrency = NewText("LifeCurrency");
            scene.offer.numberLife = NewText("NumberLife");
            scene.offer.startPackPrice = NewText("StartPackPrice");
            // Only ButtonBuy is handed to the offer; btnBuyStarterPack exists only in buttons, for
            // Click.
            scene.offer.buttonBuy = scene.buttons["ButtonBuy"];
        }
        return scene;
    }

    // Runs frames until nothing is pending: what was asked of the store has been answered.
    public static void RunFramesUntilIdle()
    {
        // RunFrame reports whether anything is still posted: an answer posted two frames ahead
        // takes two passes, the first returning true, the second delivering it and returning false
        // unless the answer posts more.
        while (EngineLoop.RunFrame())
        {
        }
    }

    static Text NewText(string name)
    {
        return new GameObject(name).AddComponent<Text>();
    }

    // A button's onClick: select it in the EventSystem and call buyIAPs; "restore" calls RestorePurchases.
    // Then the frames run that the store's answer takes.
    public void Click(string name)
    {
        GameObject button;
        if (name == "restore")
        {
            // A restore uses no button, so nothing is selected before the call.
            if (shop != null) shop.RestorePurchases(); else offer.RestorePurchases();
        }
        else if (buttons.TryGetValue(name, out button))
        {
            // The button is selected before buyIAPs runs, as a real click leaves it selected while
            // its handler runs.
            EventSystem.current.SetSelectedGameObject(button);
            if (shop != null) shop.buyIAPs(name); else offer.buyIAPs(name);
        }
        else
        {
            // An unknown name calls nothing, but the frames below still run.
            Console.WriteLine("No button " + name + " on this screen");
        }
        RunFramesUntilIdle();
    }

    public void Print(string when)
    {
        Console.WriteLine("== " + when);
        if (shop != null)
        {
            for (int i = 0; i < 6; i++)
            {
                Console.WriteLine("  " + shopButtons[i] + ": " + shop.arrayCurrencyText[i].text + " " + shop.arrayPriceText[i].text);
            }
        }
        else
        {
            Console.WriteLine("  life upgrade: " + offer.lifeCurrency.text + " " + offer.lifePrice.text + ", lives shown: " + offer.numberLife.text
                + ", ButtonBuy " + (offer.buttonBuy.activeInHierarchy ? "shown" : "hidden"));
            // offer converts to false once the panel is destroyed; the field still holds the
            // object, so startPackPrice is read either way.
            Console.WriteLine("  starter pack: " + offer.startPackPrice.text + (offer ? "" : ", offer panel destroyed"));
        }
        // A total that was never written reads as 0; the top bar's own text is printed beside
        // hearts so that the two can be compared.
        Console.WriteLine("  coins " + PlayerPrefs.GetInt(GameConstan.COIN) + ", gems " + PlayerPrefs.GetInt(GameConstan.GEM)
            + ", hearts " + PlayerPrefs.GetInt(GameConstan.HEART) + " (top bar: " + topBar.heartText.text + ")");
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        // Returns 1 without building anything when the first argument is missing or names no
        // screen.
        if (args.Length == 0 || (args[0] != "shop" && args[0] != "offer"))
        {
            Console.WriteLine("usage: dotnet run --project example -- shop|offer [button|restore]...");
            return 1;
        }
        ExampleScene scene = ExampleScene.Build(args[0]);
        // One frame delivers the Start that each AddComponent posted, so this print shows the
        // screen after Start but before any answer posted two frames ahead.
        EngineLoop.RunFrame();
        scene.Print("before the store answers");
        ExampleScene.RunFramesUntilIdle();
        scene.Print("after the store answers");
        // Clicks run in order on the same scene, and texts and totals carry over from one click to
        // the next.
        for (int i = 1; i < args.Length; i++)
        {
            Console.WriteLine("== click " + args[i]);
            scene.Click(args[i]);
            scene.Print("after " + args[i]);
        }
        return 0;
    }
}
