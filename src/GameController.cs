/*
 * Runs the menu, run, death and shop flow of the scene, and keeps coins, best distance and pirate
 * choice in PlayerPrefs. Start restores saved state, makes sure one persistent AdsController and
 * one music object exist, applies sound and shop state, and animates the menu buttons in. PlayBtn
 * tweens the pirate into place and then sets start; after that, Update grows the score and the
 * ship's fall speed. PirateController calls UpdateCoin on pickups and Die on a hit. Die saves
 * progress, may show an interstitial, and shows the dead screen.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// First copy only; PirateController and AdsController reach this object through it.
    /// </summary>
    public static GameController Instance;

    public GameObject menuRect;
    public GameObject gameRect;
    public GameObject deadRect;
    public GameObject piratesRect;

    public GameObject pirate;

    public GameObject adsControllerPrefab;
    public GameObject bgMusicPrefab;

    public Rigidbody2D shipRb;

    public SpriteRenderer backgroundImg;
    public Sprite[] backgrounds;
    public Sprite[] pirates;

    public Image musicImg;
    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite select;
    public Sprite buy;

    public Text coinText;
    public Text coinTextGame;
    public Text coinTextShop;
    public Text scoreText;

    AudioSource coinAS;

    /// <summary>
    /// Becomes true when the intro tween of PlayBtn completes; MastSpawner reads it to pick its
    /// spawn distance.
    /// </summary>
    public bool start;

    /// <summary>
    /// Counted in memory during a run; written to PlayerPrefs in Die and reloaded from PlayerPrefs
    /// in UpdateCoinText.
    /// </summary>
    int coin;
    int currentPirate;
    float score;
    float shipFallSpeed;
    GameObject bgMusic;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // Pirate 0 is marked owned on every start, so the default pirate can be selected without
        // buying it.
        PlayerPrefs.SetInt("pirate0", 1);
        PlayerPrefs.Save();

        backgroundImg.sprite = backgrounds[Random.Range(0, backgrounds.Length)];
        coin = PlayerPrefs.GetInt("coin");
        // Index into pirates, the shop list and the "pirate" + index keys; it must be below
        // pirates.Length.
        currentPirate = PlayerPrefs.GetInt("currentPirate");
        coinText.text = coin.ToString();
        coinTextGame.text = coin.ToString();
        coinTextShop.text = coin.ToString();

        pirate.GetComponent<SpriteRenderer>().sprite = pirates[currentPirate];

        // The first child holds the coin pickup sound.
        coinAS = transform.GetChild(0).GetComponent<AudioSource>();

        // Looked up by name, so a copy kept from an earlier load of this scene is reused instead
        // of duplicated; new copies get the name so the next lookup finds them.
        GameObject adsController = GameObject.Find("AdsController");
        if (adsController == null)
        {
            adsController = Instantiate(adsControllerPrefab, Vector2.zero, Quaternion.identity);
            adsController.name = "AdsController";
        }

        DontDestroyOnLoad(adsController);

        // Must be found or created before CheckMusic, which mutes this object's AudioSource.
        bgMusic = GameObject.Find("BgMusic");
        if (bgMusic == null)
        {
            bgMusic = Instantiate(bgMusicPrefab, Vector2.zero, Quaternion.identity);
            bgMusic.name = "BgMusic";
        }

        DontDestroyOnLoad(bgMusic);

        CheckMusic();
        CheckPirates();

        // Only children with a Button are scaled up, each starting 0.2 s after the previous index;
        // child 3 starts at 0.6 s.
        for (int i = 0; i < menuRect.transform.childCount; i++)
        {
            if (menuRect.transform.GetChild(i).GetComponent<Button>() != null)
                LeanTween.scale(menuRect.transform.GetChild(i).gameObject, Vector2.one, 0.3f).setDelay(0.2f * i);
        }
    }
    
    private void Update()
    {
        if (start)
        {
            // Three metres per second: after 10 s the score is 30 and the text reads "30m".
            score += 3 * Time.deltaTime;
            scoreText.text = (int)score + "m";

            // Rises 0.1 per second from the minimum of 3.5 to the cap of 6, so the cap is reached
            // after 25 seconds.
            shipFallSpeed = Mathf.MoveTowards(shipFallSpeed, Constants.SHIP_MAX_FALL_SPEED, 0.1f * Time.deltaTime);
        }
        // Runs even before start; until PlayBtn sets shipFallSpeed it is zero, so the assigned
        // velocity is zero.
        shipRb.velocity = new Vector2(0, -shipFallSpeed);
    }

    private void CheckMusic()
    {
        // 0, which is also the value of a missing key, means sound on; any other value mutes all
        // three sources.
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            musicImg.sprite = musicOn;
            transform.GetChild(0).GetComponent<AudioSource>().mute = false;
            pirate.GetComponent<AudioSource>().mute = false;
            bgMusic.GetComponent<AudioSource>().mute = false;
        }
        else
        {
            musicImg.sprite = musicOff;
            transform.GetChild(0).GetComponent<AudioSource>().mute = true;
            pirate.GetComponent<AudioSource>().mute = true;
            bgMusic.GetComponent<AudioSource>().mute = true;
        }
    }

    /// <summary>
    /// Increases the number of coins by 1.
    /// Plays received coin sound.
    /// </summary>
    public void UpdateCoin()
    {
        // Kept only in memory until Die saves it.
        coin++;
        coinTextGame.text = coin.ToString();

        coinAS.PlayOneShot(coinAS.clip);
    }

    /// <summary>
    /// Ends the game.
    /// </summary>
    public void Die()
    {
        start = false;
        
        // A death counter: with SHOW_INTERSTITIAL_AT at 2, every second death resets it to 0 and
        // requests an interstitial.
        PlayerPrefs.SetInt("die", PlayerPrefs.GetInt("die") + 1);
        PlayerPrefs.SetInt("coin", coin);
        PlayerPrefs.Save();

        if (PlayerPrefs.GetInt("die") >= Constants.SHOW_INTERSTITIAL_AT)
        {
            PlayerPrefs.SetInt("die", 0);
            PlayerPrefs.Save();

            AdsController.Instance.ShowInterstitial();
        }

        // Compared as whole metres, the same truncated value the dead screen shows.
        if (PlayerPrefs.GetInt("best") < (int)score)
        {
            PlayerPrefs.SetInt("best", (int)score);
            PlayerPrefs.Save();
        }

        StartCoroutine(ShowDeadScreen());
    }

    /// <summary>
    /// Waits one second after death, then fills child 3 with this run's distance and child 4 with
    /// the best, so the panel's child order must match.
    /// </summary>
    IEnumerator ShowDeadScreen()
    {
        yield return new WaitForSeconds(1);

        deadRect.SetActive(true);
        deadRect.transform.GetChild(3).GetComponent<Text>().text = (int)score + "m";
        deadRect.transform.GetChild(4).GetComponent<Text>().text = "BEST DISTANCE: " + PlayerPrefs.GetInt("best") + "m";
        LeanTween.move(deadRect, Vector2.zero, 1);
    }

    /// <summary>
    /// Returns to game menu scene.
    /// </summary>
    public void HomeBtn()
    {
        // Reloading the scene resets all of this state; only the persistent ads and music objects
        // carry over and are picked up again by the name lookups in Start.
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Shows play services leaderboard.
    /// </summary>
    public void ShowLeaderboard()
    {
        PlayServices.ShowLeaderboard();
    }

    public void PlayBtn()
    {
        menuRect.SetActive(false);
        gameRect.SetActive(true);

        pirate.GetComponent<Animator>().enabled = true;
        // The state name comes from the 1-based index: currentPirate 0 plays "Pirate1Climb", which
        // the Animator must contain.
        pirate.GetComponent<Animator>().Play("Pirate" + (currentPirate + 1) + "Climb");
        pirate.GetComponent<SpriteRenderer>().sprite = pirates[currentPirate];

        shipFallSpeed = Constants.SHIP_MIN_FALL_SPEED;

        shipRb.gravityScale = 1;

        // PirateController is enabled and start set only after the pirate reaches y 0, so taps
        // during the tween do not move it.
        LeanTween.move(pirate, new Vector2(pirate.transform.position.x, 0), 1).setOnComplete(() =>
        {
            pirate.GetComponent<PirateController>().enabled = true;
            start = true;
        });
    }

    /// <summary>
    /// Opens rate link.
    /// </summary>
    public void RateBtn()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    /// <summary>
    /// Mute/Unmute music.
    /// </summary>
    public void MusicBtn()
    {
        // Flips the stored flag between 0 and 1, then CheckMusic applies it.
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            PlayerPrefs.SetInt("sound", 1);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
            PlayerPrefs.Save();
        }

        CheckMusic();
    }

    /// <summary>
    /// Opens shop.
    /// </summary>
    public void PiratesBtn()
    {
        piratesRect.SetActive(true);

        CheckPirates();
    }

    /// <summary>
    /// Checks pirates in shop and checks the state of pirates purchased/not.
    /// </summary>
    private void CheckPirates()
    {
        // Shop list child i matches pirate index i and key "pirate" + i. Owned pirates show in
        // white with the select sprite and no price; the rest show black with the buy sprite and
        // PIRATE_PRICE.
        Transform pList = piratesRect.transform.GetChild(4).GetChild(0).GetChild(0);
        for (int i = 0; i < pList.childCount; i++)
        {
            if (PlayerPrefs.GetInt("pirate" + i) == 1)
            {
                pList.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.white;
                pList.GetChild(i).GetChild(1).GetComponent<Image>().sprite = select;
                pList.GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text = "";
            }
            else
            {
                pList.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.black;
                pList.GetChild(i).GetChild(1).GetComponent<Image>().sprite = buy;
                pList.GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text = Constants.PIRATE_PRICE + "";
            }
        }
    }

    /// <summary>
    /// Tapping an owned pirate saves it and closes the shop. An unowned one is bought only when
    /// stored coins cover the price, for example 130 becomes 30; the sprite changes but the saved
    /// choice does not until it is tapped again.
    /// </summary>
    public void SelectPirateBtn(int id)
    {
        currentPirate = id;
        if (PlayerPrefs.GetInt("pirate" + currentPirate) == 1)
        {
            PlayerPrefs.SetInt("currentPirate", currentPirate);
            PlayerPrefs.Save();

            pirate.GetComponent<SpriteRenderer>().sprite = pirates[currentPirate];

            piratesRect.SetActive(false);
        }
        else
        {
            if (PlayerPrefs.GetInt("coin") >= Constants.PIRATE_PRICE)
            {
                PlayerPrefs.SetInt("pirate" + currentPirate, 1);
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") - Constants.PIRATE_PRICE);
                PlayerPrefs.Save();
                UpdateCoinText();

                pirate.GetComponent<SpriteRenderer>().sprite = pirates[currentPirate];

                CheckPirates();
            }
        }
    }

    public void PirateBackBtn()
    {
        // Drops any unsaved choice from SelectPirateBtn by restoring the saved index.
        currentPirate = PlayerPrefs.GetInt("currentPirate");
        piratesRect.SetActive(false);
    }

    /// <summary>
    /// Refreshes coin value on UI and reports score to google play services.
    /// </summary>
    public void UpdateCoinText()
    {
        coin = PlayerPrefs.GetInt("coin");
        // The coin total is what is sent as the leaderboard score.
        PlayServices.ReportScore(coin);

        coinText.text = coin.ToString();
        coinTextGame.text = coin.ToString();
        coinTextShop.text = coin.ToString();
    }

    public void EarnMoney()
    {
        // Coins arrive later through AdsController's reward handler; if no video is loaded, only a
        // load is started.
        AdsController.Instance.ShowRewardedVideo();
    }
}
