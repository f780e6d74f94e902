/*
 * Main scene logic for the brain-clicking screen. On Start it scales the camera and the root,
 * loads atlases, shows the heroes for owned buildings, staggers their attacks and opens MainPanel.
 * Touches that begin on the Player collider and end anywhere count as clicks in PlayerData. The
 * Update loop toggles the help animator from the bank and income values.
 */
using UnityEngine;
using GameKit.Controller;
using GameKit.Base;
using GameKit.Net;

public class Main : GameLogic, InputController {

    public Animator BrainAnimation;
    public SpriteRenderer bgSprite;
    public Sprite AllianceBg;
    public Sprite HordeBg;

    public LayerMask layerMask;

    public GameObject boss;
    public GameObject hero;
    public GameObject Fx;

    public AudioClip background;
    public AudioClip touched;
    public AudioClip magic;
    public AudioClip melee;

    public Animator help;

    bool isTouchDown;

    public MainPanel mainPanel;

    public override void OnAndroidExit() {
        // Player data is saved before the dialog opens, so it is kept whichever button is chosen.
        // Quit closes the app only on a positive result.
        Singleton<PlayerData>.Instance.Save();
        AndroidDialog androidDialog = AndroidDialog.Create(420135.ToString(PlayerData.language),
                                                           420136.ToString(PlayerData.language),
                                                           420066.ToString(PlayerData.language),
                                                           420137.ToString(PlayerData.language),
                                                           AndroidDialogTheme.Dark);
        androidDialog.ActionComplete += new System.Action<AndroidDialogResult>(Quit);
    }

    private void Quit(AndroidDialogResult result) {
        switch (result) {
            case AndroidDialogResult.POSITIVE:
                Application.Quit();
                break;
            default:
                break;
        }
    }

    protected override void Start() {
        base.SetInputController(this);
        Camera.main.orthographic = true;
        // Half the screen height divided by 100, so one world unit spans 100 pixels. A height of
        // 1080 gives an orthographicSize of 5.4.
        Camera.main.orthographicSize = (Screen.height >> 1) * 0.01f;

        // Scales the root to the ratio of the screen height to the GUI reference height, for
        // example 720/1080 ≈ 0.667.
        float scale = Screen.height / Singleton<UnityGuiManager>.Instance.referenceResolution.y;
        transform.localScale = new Vector3(scale, scale, 1);

        ResourceManager.LoadAtlas("heros");
        ResourceManager.LoadAtlas("icons");
        ResourceManager.LoadAtlas("lock");
        ResourceManager.LoadAtlas("treasures");
        ResourceManager.LoadAtlas("button");

        if (Singleton<PlayerData>.Instance.useHorde) {
            bgSprite.sprite = HordeBg;
        } else {
            bgSprite.sprite = AllianceBg;
        }

        Fx.gameObject.SetActive(false);

        var enumerator = Singleton<PlayerData>.Instance.buildings.GetEnumerator();
        while (enumerator.MoveNext()) {
            // Heroes are activated before ResetHeroAttack, because that method adds attackers only
            // to active children.
            if (Singleton<PlayerData>.Instance.buildings[enumerator.Current.Key] > 0) {
                ActiveHero(enumerator.Current.Key);
            }
        }
        ResetHeroAttack(0.7f, 10);

        help.gameObject.SetActive(false);

        mainPanel = Singleton<UnityGuiManager>.Instance.OpenPanel("MainPanel", true).GetComponent<MainPanel>();

        if (Singleton<PlayerData>.Instance.musicOn) {
            Singleton<AudioManager>.Instance.PlayBackgroundMusic(background, true);
        }

        base.Start();
    }

    void Update() {
        // Help is shown while the bank holds fewer than 15 brains and the income is zero, and
        // hidden as soon as either condition stops holding.
        if (!help.gameObject.activeSelf && Singleton<PlayerData>.Instance.brainsInBank < 15 && Singleton<PlayerData>.Instance.brainsPerSecond == 0) {
            help.gameObject.SetActive(true);
        } else if(help.gameObject.activeSelf){
            if (Singleton<PlayerData>.Instance.brainsInBank >= 15 || Singleton<PlayerData>.Instance.brainsPerSecond > 0) {
                help.gameObject.SetActive(false);
            }
        }
    }

    public void Reborn() {
        // Disabling a hero also destroys its HeroAttack through that component's OnDisable.
        foreach (Transform item in hero.transform) {
            item.gameObject.SetActive(false);
        }
        ShowFx(false);
    }

    public void BossDeath() {
        if (BrainAnimation.gameObject.activeInHierarchy) {
            BrainAnimation.SetTrigger("Death");
        }
    }

    public void ActiveHero(int id) {
        var proto = ExcelReader.Get<BuildingProto>("BuildingProto", id);
        ActiveHero(proto);
    }

    public void ActiveHero(BuildingProto proto) {
        // Child objects are found by the name "hero_" plus the building key. A building without a
        // matching child is ignored.
        var item = hero.transform.FindChild("hero_" + proto.key);
        if(item != null) {
            item.GetComponent<SpriteRenderer>().sprite = ResourceManager.GetSprite(proto.icon);
            item.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each active hero gets a new HeroAttack whose first attack is delayed by one more step than
    /// the previous hero. With a delay of 0.7, the delays are 0.7, 1.4 and 2.1, and each hero
    /// repeats every interval seconds.
    /// </summary>
    public void ResetHeroAttack(float delay, float interval) {
        var time = delay;

        foreach (Transform item in hero.transform) {
            if (!item.gameObject.activeSelf) { continue; }
            var heroAttack = item.gameObject.AddComponent<HeroAttack>();
            heroAttack.delay = time;

            heroAttack.interval = interval;
            time += delay;
        }
    }

    public void ShowFx(bool tf) {
        Fx.gameObject.SetActive(tf);
        if (tf && Singleton<PlayerData>.Instance.sfxOn) {
            // Random.Range with integers returns 0 to 99, so even and odd values choose magic or
            // melee with equal odds.
            var random = Random.Range(0, 100) % 2;
            if (random == 0) {
                Singleton<AudioManager>.Instance.PlaySoundEffect(magic);
            } else {
                Singleton<AudioManager>.Instance.PlaySoundEffect(melee);
            }
        }

    }

    public void ShowSprite(bool tf) {
        boss.SetActive(tf);
        hero.SetActive(tf);
        ShowFx(false);
        if (tf) {
            // Hiding the hero root disabled each HeroAttack, which then destroyed itself, so the
            // attackers are added again when the sprites are shown.
            ResetHeroAttack(0.7f, 10);
        }
    }

    public void ChangeForce() {
        if (Singleton<PlayerData>.Instance.useHorde) {
            bgSprite.sprite = HordeBg;
        } else {
            bgSprite.sprite = AllianceBg;
        }

        mainPanel.ChangeForce();
    }

    #region InputController
    public void OnClick(Vector3 point) {
    }

    public void OnDown(Vector3 point) {
        // Touches over UI are ignored and never set isTouchDown.
        if (UnityGuiManager.IsPointerOverUIObject(point)) {
            return;
        }

        var ray = Camera.main.ScreenPointToRay(point);
        RaycastHit hit;
        Physics.Raycast(ray, out hit, 1000f, layerMask);
        // When nothing is hit, hit stays default and its collider is null.
        if (hit.collider != null && hit.collider.tag == "Player") {
            isTouchDown = true;
            BrainAnimation.SetTrigger("Down");
        }
    }

    public void OnFlip(Vector3 point, Vector3 direction, float distance) {
    }

    public void OnMove(Vector3 point, Vector3 direction, float distance) {
    }

    public void OnStay(Vector3 point) {
    }

    public void OnUp(Vector3 point) {
        // A click counts only when the touch began on the Player collider; where it is released
        // does not matter.
        if (isTouchDown) {
            isTouchDown = false;
            BrainAnimation.SetTrigger("Up");
            Singleton<PlayerData>.Instance.ClickAdd(point);
            mainPanel.UpdateBossInfo(true);
            if (Singleton<PlayerData>.Instance.sfxOn) {
                Singleton<AudioManager>.Instance.PlaySoundEffect(touched);
            }
        }
    }

    public void OnZoom(float distance) {
    }
    #endregion
}
