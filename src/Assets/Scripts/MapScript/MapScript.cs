/*
 * Drives the scrolling level-select map. Start reads each level's saved state code from the
 * preferences store into the LevelScript entries, sizes the scroll range and jumps to the current
 * level. It then either plays the first-run intro or queues the pending unlock animations and the
 * result of a just-won level. Dragging moves this transform directly, and Update carries the
 * motion on with inertia or eases it back to targetPosition when the map overshoots the window
 * between dragStart and dragEnd. Choosing a level fills ProfileManager statics; the load path then
 * builds the chosen characters, packs their sprites into one atlas and activates the game scene
 * only after a minimum wait.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

/// <summary>
/// The three drag interfaces let the event system report drag begin, drag and drag end on this
/// object, which OnBeginDrag, OnDrag and OnEndDrag turn into map movement.
/// </summary>
public class MapScript : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler
{

    /// <summary>
    /// Shown by ShowReminder, and only when its profile and level conditions hold at Start.
    /// </summary>
    public GameObject reminder;


    public Camera uiCam;

    // lista svih nivoa predvidjenih za ovu mapu sa enumom koji nivo je uradjen, zakljucan ili otkljucan
    public LevelScript[] levels;
    /// <summary>
    /// Parallel to levels: entry i is the RectTransform of levels[i], cached in Start so position
    /// checks need no GetComponent call each frame.
    /// </summary>
    private RectTransform[] levelPositions;
    /// <summary>
    /// Parallel to levels: true while levels[i] holds a pooled graphic; UpdateLevelGraphics is the
    /// only place that sets and clears it.
    /// </summary>
    private bool[] levelVisible;
    /// <summary>
    /// Passed to AudioCenter.PlaySFX each time UnlockLevelDelayed plays its unlock animation.
    /// </summary>
    public int unlockNewLevelSFX = -1;

    // broj nivoa
    private int numberOfLevels;

    // kanvas grupa za mapu
    public CanvasGroup mapCanvas;

    // stvari za cuvanje objekata u lokalnom poolu
    private LevelGraphicScript[] levelPool;
    /// <summary>
    /// Size of the fixed pool built in Awake; once every pooled object is handed out, further
    /// unlocked levels stay without a graphic until one is returned.
    /// </summary>
    public int numberOfObjectsInPool;
    /// <summary>
    /// Top of the pool stack: levelPool[0..nextIndex] are free objects, and -1 means the pool is
    /// empty.
    /// </summary>
    private int nextIndex;

    // prefab od objekta nivoa koji se cuva u poolu
    public GameObject levelPrefab;

    // stvari za prikazivanje aktivacije levela
    public Transform levelActivatePrefab;
    public Text levelActivateText;
    public Image levelActivateStyle;
    public Sprite[] levelStyles;
    /// <summary>
    /// Animation on levelActivatePrefab; the enable and unlock coroutines all share this one
    /// marker.
    /// </summary>
    private Animation levelActivateAnim;

    // vreme aktivacije pojedinacnog levela
    public float levelActivateTime;

    // vreme dodavanja jednog starsa
    public float levelAddStarTime;

    /// <summary>
    /// Resting position of the activation marker, restored after each enable or unlock animation.
    /// </summary>
    private Vector3 oldActivatePosition;

    // index trenututnog nivoa
    private int curLevel;

    // varijabla za cuvanje najviseg nivoa
    private float maxLevelPosition;

    // varijable za stvari koje koriste za prelazak na novi level
    public MenuManager menuMgr;
    public Menu dailyRewardMenu, rateAppMenu;
    public Menu popUpComingSoon;
    public Menu startLevelMenu;
    private TransitionScript transitionScrip;
    /// <summary>
    /// Set by WaitWithLoad once the minimum loading time has passed; LoadAndStartLevel holds scene
    /// activation until it is true.
    /// </summary>
    private bool continueToGame;
    public Menu transitionMenu;
    public Menu helpScreenMenu;
    public Menu mapUI;


    // brzina kretanja mape
    public float targetSensitivity;
    /// <summary>
    /// Drag multiplier for the current drag step, scaled down from targetSensitivity as the map is
    /// pulled past its bounds.
    /// </summary>
    private float sensitivity;
    public float smoothTime;
    /// <summary>
    /// Once the absolute inertial speed drops below this, Update stops the map.
    /// </summary>
    public float speedTreshold;
    // transferrovanje momentuma na brzinu kretanja (u apsolutnom iznosu)
    public float transferMomentumToSpeed;
    /// <summary>
    /// Map velocity in world units per unscaled second, positive when the map moves down; OnDrag
    /// measures it and Update decays it during inertia.
    /// </summary>
    private float speed;
    /// <summary>
    /// Reference velocity kept by Mathf.SmoothDamp between frames; it has to persist across calls
    /// for the damping to stay smooth.
    /// </summary>
    private float smoothSpeed;


    // pozicije za postavljanje nivoa
    public Transform dragStart;
    /// <summary>
    /// dragStart and dragEnd set the vertical window that mapStart and mapEnd are held inside; they
    /// also bound where level graphics may stay visible.
    /// </summary>
    public Transform dragEnd;
    /// <summary>
    /// mapStart and mapEnd are compared against the drag window to detect overshoot at the bottom
    /// and top of the map.
    /// </summary>
    public Transform mapStart;
    public Transform mapEnd;
    /// <summary>
    /// Added above the highest reachable level when mapEnd is placed, so the map can scroll a
    /// little past that level.
    /// </summary>
    public float levelOffset;


    /// <summary>
    /// Overshoot distance at which dragging stops moving the map at all; smaller values make the
    /// edges feel stiffer.
    /// </summary>
    public float elasticity;

    // promenjive za dragovanje mape
    private Transform thisTransform;
    /// <summary>
    /// moving tells Update to animate the map; inertia picks free coasting (true) or easing toward
    /// targetPosition (false).
    /// </summary>
    private bool moving;
    private bool inertia;
    /// <summary>
    /// Position Update eases toward when inertia is off, set by OnEndDrag, by the overshoot checks
    /// in Update and by GoTo.
    /// </summary>
    private Vector3 targetPosition;
    /// <summary>
    /// GoTo scrolls so the chosen level lines up vertically with this helper.
    /// </summary>
    public Transform gotoHelper;

    // pozicije za aniaminameove
    public Transform levelAnimationStart;
    /// <summary>
    /// A hidden unlocked level gets a graphic only while its y lies strictly between
    /// levelAnimationStart and levelAnimationEnd.
    /// </summary>
    public Transform levelAnimationEnd;

    // translate
    public Text[] allTexts;

    // vars used for atlasing sprites
    private List<SpriteRenderer> charRenders;
    /// <summary>
    /// One entry per distinct sprite name found on the prepared characters; each entry carries the
    /// sprite's place in atlasTexture after packing.
    /// </summary>
    private List<SpriteInfo> atlasSprites;
    /// <summary>
    /// Target texture the character sprites are packed into; it is cleared and rewritten on every
    /// level start.
    /// </summary>
    public Texture2D atlasTexture;
    private Sprite tempSprite;
    private Color[] spritePixels;

    // intro level
    public GameObject introEnemy;
    public GameObject introTiger;
    /// <summary>
    /// Handshake with the intro animation: TigerHit sets it and TigerDown clears it, and FirstTime
    /// waits on each change in turn.
    /// </summary>
    bool tigerHit;

    // particle system

    public ParticleSystem particlesLevelWon;
    public GameObject particlesClearFilth;
    public GameObject particlesPlantFlowers;
    public float delayForClearParticles;
    public float delayClearAfterParticles;
    public float delayForFlowerParticles;
    public float delayFlowerAfterParticles;

    /// <summary>
    /// Map characters shown at Start, built in level order so a later won level can remove a
    /// character that an earlier one added.
    /// </summary>
    private List<CharactersOnMap> charactersOnMap;

    private string characterGrowUnlockLevelID;
    /// <summary>
    /// Mirrors ProfileManager.allowCharacterGrow so the unlock check in Start runs only until it
    /// first succeeds.
    /// </summary>
    private bool characterGrowUnlock;

    /// <summary>
    /// Set by TransitionIN; LoadAndStartLevel waits for it before it starts the heavy loading work.
    /// </summary>
    private bool transitionIn;

    private GameObject musicHolder;
    public float fadeOutTime;

    /// <summary>
    /// Drag gate. Update sets it once the pointer has travelled more than 5% of the screen height
    /// from where it was pressed, so small taps on level buttons do not scroll the map.
    /// </summary>
    private bool enableMoveingMap = false;

    /// <summary>
    /// Stops any running inertia or spring-back so the finger takes full control of the map.
    /// </summary>
    public void OnBeginDrag(PointerEventData _data)
    {
        moving = false;
    }

    /// <summary>
    /// Screen position where the current press began, used by Update for the drag threshold.
    /// </summary>
    private Vector3 lastMousePos;

    public void EnableMoveing()
    {
        enableMoveingMap = true;
    }

    /// <summary>
    /// Moves the map by the pointer's vertical delta, damped near the edges, and records the speed
    /// for inertia after release.
    /// </summary>
    public void OnDrag(PointerEventData _data)
    { 
        if (enableMoveingMap)
        {
            {
                // Rubber-band damping: with elasticity 100 and the map pulled 25 units past
                // dragStart, sensitivity becomes 1 - 25/100 = 0.75, and at 100 or more it clamps
                // to 0.
                float tmpSensitivity = 1.0f;
                if (mapStart.position.y > dragStart.position.y)
                {
                    tmpSensitivity = 1.0f - (mapStart.position.y - dragStart.position.y) / elasticity;
                    if (tmpSensitivity < 0.0f)
                    {
                        tmpSensitivity = 0.0f;
                    }
                }
                else if (mapEnd.position.y < dragEnd.position.y)
                {
                    tmpSensitivity = 1.0f - (dragEnd.position.y - mapEnd.position.y) / elasticity;
                    if (tmpSensitivity < 0.0f)
                    {
                        tmpSensitivity = 0.0f;
                    }
                }

                sensitivity = targetSensitivity * tmpSensitivity;

                // delta.y is the pointer movement since the last event, so the map follows the
                // finger scaled by the damped sensitivity.
                Vector3 tmpPosition = thisTransform.position + Vector3.up * sensitivity * _data.delta.y;

                // Old y minus new y, divided by the unscaled frame time; Update later subtracts
                // speed * dt, which keeps the map moving in the same direction.
                speed = (thisTransform.position.y - tmpPosition.y) / Time.unscaledDeltaTime;

                thisTransform.position = tmpPosition;

                // Visibility is rechecked on every drag step so levels entering or leaving the
                // window get or give up a pooled graphic at once.
                UpdateLevelGraphics(true);
            }
        }

    }
    /// <summary>
    /// Hands the map to Update: it coasts by default, or springs straight back when it was released
    /// already past an edge.
    /// </summary>
    public void OnEndDrag(PointerEventData _data)
    {
        moving = true;
        inertia = true;

        // Overshoot at the bottom: the target is moved down by the overshoot so mapStart lands
        // exactly on dragStart.
        if (mapStart.position.y > dragStart.position.y)
        {
            inertia = false;
            targetPosition = thisTransform.position - Vector3.up * (mapStart.position.y - dragStart.position.y);
        }
        else if (mapEnd.position.y < dragEnd.position.y)
        {
            inertia = false;
            targetPosition = thisTransform.position + Vector3.up * (dragEnd.position.y - mapEnd.position.y);
        }

    }

    /// <summary>
    /// Builds the level graphic pool; Unity runs Awake before Start, so the pool exists before
    /// Start's first UpdateLevelGraphics.
    /// </summary>
    private void Awake()
    {
        // Points the transition canvas at the UI camera, when that canvas exists in the scene.
        GameObject tmpObj = GameObject.Find("TransitionCanvas");
        if (tmpObj != null)
        {
            tmpObj.GetComponent<Canvas>().worldCamera = uiCam;
        }

        levelPool = new LevelGraphicScript[numberOfObjectsInPool];

        for (int i = 0; i < numberOfObjectsInPool; i++)
        {
            GameObject tmpGraph = Instantiate(levelPrefab);
            // Passing false keeps the prefab's local layout under the same parent instead of
            // preserving world position.
            tmpGraph.transform.SetParent(levelPrefab.transform.parent, false);
            levelPool[i] = tmpGraph.GetComponent<LevelGraphicScript>();
            levelPool[i].TransferParameters(this, levelStyles);
        }

        // The pool begins full, so the stack top is the last slot.
        nextIndex = numberOfObjectsInPool - 1;
        levelActivateAnim = levelActivatePrefab.GetComponent<Animation>();
    }

    /// <summary>
    /// Restores map state from saved preferences, lays out the scroll range and starts either the
    /// intro or the unlock flow.
    /// </summary>
    void Start()
    {
        characterGrowUnlockLevelID = GlobalVariables.characterGrowUnlockLevelID;
        characterGrowUnlock = ProfileManager.allowCharacterGrow;

        transitionScrip = transitionMenu.GetComponent<TransitionScript>();

        // Each manager object missing from the scene is created from the Resources prefab with the
        // same name that was searched for.
        if (GameObject.Find("GlobalVariables") == null)
        {
            Instantiate(Resources.Load("GlobalVariables") as GameObject);
        }
        if (GameObject.Find("ProfileManager") == null)
        {
            Instantiate(Resources.Load("ProfileManager") as GameObject);
        }
        if (GameObject.Find("QuitManager") == null)
        {
            Instantiate(Resources.Load("QuitManager") as GameObject);
        }
        if (GameObject.Find("SoundManager") == null)
        {
            Instantiate(Resources.Load("SoundManager") as GameObject);
        }
        if (GameObject.Find("LanguageManager") == null)
        {
            Instantiate(Resources.Load("LanguageManager") as GameObject);
        }

        if (GameObject.Find("ZenvirixCMS") == null)
        {
            Instantiate(Resources.Load("ZenvirixCMS") as GameObject);
        }

        ChangeAllTexts();

        thisTransform = transform;
        oldActivatePosition = levelActivatePrefab.position;
        oldActivatePosition += Vector3.zero;
        numberOfLevels = levels.Length;

        levelPositions = new RectTransform[numberOfLevels];
        levelVisible = new bool[numberOfLevels];

        // A value of -1 means no level has been played yet; loadFirtsLevel then makes the loop
        // below select the last unlocked level.
        curLevel = ProfileManager.curLevel;

        // if no level is selected yet, start from the last unlocked one
        bool loadFirtsLevel = false;
        if (curLevel == -1)
        {
            loadFirtsLevel = true;
        }

        // Seeds the first level with code 2, unlocked with no stars and a zero score, when it has
        // no saved entry yet.
        if (!PreviewLabs.PlayerPrefs.HasKey(levels[0].levelID))
        {
            PreviewLabs.PlayerPrefs.SetInt(levels[0].levelID, 2);
            PreviewLabs.PlayerPrefs.SetInt(levels[0].levelID + "_Score", 0);
        }

		// Achievement slot 18 is rebuilt from scratch here as the sum of stars over all levels.
		ProfileManager.achivments[18] = 0;

        charactersOnMap = new List<CharactersOnMap>();

        int charLockLevValue = -1;
        for (int i = 0; i < numberOfLevels; i++)
        {
            // Saved state code: 1 enabled but locked, 2 unlocked with no stars, 3 one star, 4 to 7
            // bonus with 0 to 3 stars, anything else hidden. Code 2 leaves isBonus as the level
            // already had it.
            switch (PreviewLabs.PlayerPrefs.GetInt(levels[i].levelID, 0))
            {
                case 1:
                    levels[i].isEnabled = true;
                    levels[i].isUnlocked = false;
                    levels[i].isBonus = false;
                    levels[i].starsNumber = 0;
                    break;
                case 2:
                    levels[i].isEnabled = true;
                    levels[i].isUnlocked = true;
                    levels[i].starsNumber = 0;
                    break;
                case 3:
                    levels[i].isEnabled = true;
                    levels[i].isUnlocked = true;
                    levels[i].isBonus = false;
                    levels[i].starsNumber = 1;
                    break;
                case 4:
                    levels[i].isEnabled = true;
                    levels[i].isUnlocked = true;
                    levels[i].isBonus = true;
                    levels[i].starsNumber = 0;
                    break;
                case 5:
                    levels[i].isEnabled = true;
                    levels[i].isUnlocked = true;
                    levels[i].isBonus = true;
                    levels[i].starsNumber = 1;
                    break;
                case 6:
                    levels[i].isEnabled = true;
                    levels[i].isUnlocked = true;
                    levels[i].isBonus = true;
                    levels[i].starsNumber = 2;
                    break;
                case 7:
                    levels[i].isEnabled = true;
                    levels[i].isUnlocked = true;
                    levels[i].isBonus = true;
                    levels[i].starsNumber = 3;
                    break;
                default:
                    levels[i].isEnabled = false;
                    levels[i].isUnlocked = false;
                    levels[i].isBonus = false;
                    levels[i].starsNumber = 0;
                    break;
            }

            levelPositions[i] = levels[i].GetComponent<RectTransform>();
            levelVisible[i] = false;

            // maxLevelPosition starts at 0, so only unlocked levels above world y 0 can raise it;
            // it becomes the top of the scroll range.
            if (levels[i].isUnlocked)
            {
                if (maxLevelPosition < levelPositions[i].position.y)
                {
                    maxLevelPosition = levelPositions[i].position.y;
                }
            }
            // The first unlocked level whose ID matches the configured one turns character growth
            // on for the profile.
            if (!characterGrowUnlock && levels[i].isUnlocked)
            {
                if (levels[i].levelID == characterGrowUnlockLevelID)
                {
                    ProfileManager.allowCharacterGrow = true;
                    characterGrowUnlock = true;
                }
            }

            if (levels[i].isUnlocked)
            {
                charLockLevValue = int.Parse(levels[i].levelID);
            }
            // Because this is overwritten on every unlocked level, the last unlocked one in array
            // order wins.
            if (loadFirtsLevel && levels[i].isUnlocked)
            {
                curLevel = i;
            }

			// A level counts as won when it is unlocked and has at least one star; won levels show
			// their flowers and hide their filth, and others do the reverse.
			bool tmpLevelWon  = levels[i].isUnlocked && (levels[i].starsNumber > 0)? true:false;
			for(int j=0; j<levels[i].flowerPlanted.Length; j++){
				levels[i].flowerPlanted[j].SetActive (tmpLevelWon);
			}
			for(int j=0; j<levels[i].filthCleaned.Length; j++){
				levels[i].filthCleaned[j].SetActive (!tmpLevelWon);				
			}

			// Characters are added and removed in level order, so the final list holds what the
			// most recent wins leave standing.
			if(tmpLevelWon){
				if(levels[i].activateCharacterOnMap != null){
					charactersOnMap.Add (levels[i].activateCharacterOnMap);
				}
				if(levels[i].deactivateCharacterOnMap != null){
					if(charactersOnMap.Contains (levels[i].deactivateCharacterOnMap)){
						charactersOnMap.Remove (levels[i].deactivateCharacterOnMap);
					}
				}
				
			}

			ProfileManager.achivments[18] +=  levels[i].starsNumber;

            levels[i].hiScore = PreviewLabs.PlayerPrefs.GetInt(levels[i].levelID + "_Score", 0);

            levels[i].levelIndex = i;

            if (levels[i].isUnlocked)
            {
                // lotteryModifier becomes the largest level value among all unlocked levels, and
                // it only ever rises.
                if (levels[i].level > ProfileManager.lotteryModifier)
                {
                    ProfileManager.lotteryModifier = levels[i].level;
                }
            }


        }

        // Characters are shown only after the loop, once later levels have had their chance to
        // remove them.
        for (int i = 0; i < charactersOnMap.Count; i++)
        {
            charactersOnMap[i].ShowCharacter();
        }

        Vector3 tmpPos = new Vector3();
        tmpPos = mapEnd.position;

        // Example: mapStart at 0, drag window of height 10, top unlocked level at 3 and offset 2
        // gives 5; that is shorter than the window, so mapEnd is pushed up to 0 + 10.
        tmpPos.y = maxLevelPosition + levelOffset;
        if (tmpPos.y - mapStart.position.y < dragEnd.position.y - dragStart.position.y)
        {
            tmpPos.y = mapStart.position.y + dragEnd.position.y - dragStart.position.y;
        }

        mapEnd.position = tmpPos;

        // With _spawn true the map jumps straight to the current level instead of easing there.
        GoTo(curLevel, true);

        // On first run the flag is cleared and saved before the intro starts; later runs drop the
        // intro objects and show the level graphics without animation.
        if (PreviewLabs.PlayerPrefs.GetInt("FirstTime", 1) == 1)
        {
            PreviewLabs.PlayerPrefs.SetInt("FirstTime", 0);
            ProfileManager.SaveAtEndOfFrame();
            StartCoroutine(FirstTime());
        }
        else
        {
            Destroy(introEnemy);
            Destroy(introTiger);
            UpdateLevelGraphics(false);
            StartCoroutine(NotFirstTime());
        }

        // Looked up now so LoadAndStartLevel can fade this music out before switching scenes.
        musicHolder = GameObject.Find("MusicMap");

        string tmp  = PreviewLabs.PlayerPrefs.GetString("ShowStart");

        // Runs the "Start" CMS action once: only without hideAds, from level index 9 on, and when
        // the saved "ShowStart" flag is "true"; the flag is then written back as "false".
        if (!ProfileManager.hideAds && curLevel >= 9 && PreviewLabs.PlayerPrefs.HasKey("ShowStart") && bool.Parse(tmp))
        {
            ZenvirixCMS.Instance.StartCMSAction("Start");
            PreviewLabs.PlayerPrefs.SetString("ShowStart", "false");
            PreviewLabs.PlayerPrefs.Flush();
        }

        ProfileManager.SaveProfile();

        // ShowReminder tests its condition at once, so the 2 second delay only applies when the
        // reminder will actually show.
        StartCoroutine(ShowReminder(2));

    }

    /// <summary>
    /// Catches up on unlocks owed by levels that already have stars, then plays the result of a
    /// level that was just won.
    /// </summary>
    private IEnumerator NotFirstTime()
    {
        yield return null;
        menuMgr.ShowMenu(mapUI);

        float currentWaitTime = 0;
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].starsNumber > 0)
            {
                // Each target is saved as code 1, the scroll range is extended up to it, and its
                // animation is queued. Example: three pending targets start at 0,
                // levelActivateTime and 2 * levelActivateTime.
                for (int j = 0; j < levels[i].enableLevel.Length; j++)
                {
                    if (levels[i].enableLevel[j].isEnabled == false)
                    {
                        PreviewLabs.PlayerPrefs.SetInt(levels[i].enableLevel[j].levelID, 1);
                        ProfileManager.SaveAtEndOfFrame();
                        Vector3 tmpPos = new Vector3();
                        tmpPos = mapEnd.position;
                        // mapEnd only ever grows here, so the top of the map follows the highest
                        // newly reachable level.
                        tmpPos.y = levelPositions[levels[i].enableLevel[j].levelIndex].position.y + levelOffset;
                        if (tmpPos.y > mapEnd.position.y)
                        {
                            mapEnd.position = tmpPos;
                        }

                        StartCoroutine(EnableLevelDelayed(currentWaitTime, levels[i].enableLevel[j].levelIndex));
                        currentWaitTime += levelActivateTime;
                    }
                }
                for (int j = 0; j < levels[i].activateLevel.Length; j++)
                {
                    // Activation targets are saved as code 2, unlocked with no stars, and queued
                    // after any enable animations.
                    if (levels[i].activateLevel[j].isUnlocked == false)
                    {
                        PreviewLabs.PlayerPrefs.SetInt(levels[i].activateLevel[j].levelID, 2);
                        ProfileManager.SaveAtEndOfFrame();
                        Vector3 tmpPos = new Vector3();
                        tmpPos = mapEnd.position;
                        tmpPos.y = levelPositions[levels[i].activateLevel[j].levelIndex].position.y + levelOffset;
                        if (tmpPos.y > mapEnd.position.y)
                        {
                            mapEnd.position = tmpPos;
                        }

                        StartCoroutine(UnlockLevelDelayed(currentWaitTime, levels[i].activateLevel[j].levelIndex));
                        currentWaitTime += levelActivateTime;
                    }
                }
            }
        }

        // The win is consumed through ProfileManager.CheckedLevelWon so it is not played again the
        // next time the map loads.
        if (ProfileManager.levelWon)
        {
            LevelWon(ProfileManager.curLevel);
			ProfileManager.CheckedLevelWon();
        }
    }

    /// <summary>
    /// Plays the first-run intro with map input blocked; interaction comes back when the help
    /// screen shown at the end is closed through CloseHelp.
    /// </summary>
    private IEnumerator FirstTime()
    {
        mapCanvas.blocksRaycasts = false;

        yield return null;

        Animator enemyAnim = introEnemy.GetComponent<Animator>();
        Animator tigerAnim = introTiger.GetComponent<Animator>();

        yield return new WaitForSeconds(2.0f);
        enemyAnim.SetTrigger("start");
        tigerHit = false;

        // Waits for the TigerHit call, then for the matching TigerDown call, before the intro
        // objects are removed.
        while (!tigerHit)
        {
            yield return null;
        }

        tigerAnim.SetTrigger("hit");
        while (tigerHit)
        {
            yield return null;
        }

        Destroy(introEnemy);
        Destroy(introTiger);

        // Help page 0 is the first one shown after the intro.
        ProfileManager.helpText = 0;
        StartCoroutine(ShowHelpDelayed(0));
    }

    /// <summary>
    /// Called from outside this class to advance the FirstTime intro.
    /// </summary>
    public void TigerHit()
    {
        tigerHit = true;
    }

    public void TigerDown()
    {
        tigerHit = false;
    }
    // translate

    public void ChangeAllTexts()
    {
        LanguageManager.ChangeTexts(allTexts);
    }

    // update graphics

    private void UpdateLevelGraphics(bool _withAnimation = true)
    {
        // Returns graphics of visible levels that left the drag window and gives graphics to
        // hidden unlocked levels inside the animation window; these are two different windows.
        for (int i = 0; i < numberOfLevels; i++)
        {
            if (levelVisible[i] == true)
            {
                // mora da se ispita i y vrednost levela da bi mogao da se resetuje ukoliko nema vrede za levelVisible, a ne posoji objdsekt koji treba da se ukloni
                if (levelPositions[i].position.y < dragStart.position.y || levelPositions[i].position.y > dragEnd.position.y)
                {

                    // The y test runs even when levelVisible is set but no object is attached, so
                    // such a flag is still cleared.
                    levelVisible[i] = false;

                    if (levels[i].objectFromPool != null)
                    {
                        // Animations are reset before returning, so a reused object does not start
                        // in the state of its previous level.
                        levels[i].objectFromPool.ResetAnimations();
                        ReturnObjectInPool(levels[i].objectFromPool);
                        levels[i].objectFromPool = null;
                    }
                    continue;
                }
            }

            // Locked levels never receive a graphic, whatever their position.
            if (levelVisible[i] == false && levels[i].isUnlocked)
            {

                if (levelPositions[i].position.y > levelAnimationStart.position.y)
                {
                    if (levelPositions[i].position.y < levelAnimationEnd.position.y)
                    {
                        LevelGraphicScript tmpObj = GetObjectFromPool();

                        // With an empty pool the level stays hidden and is tried again on the next
                        // call.
                        if (tmpObj != null)
                        {
                            levelVisible[i] = true;

                            // _withAnimation is false on Start and after unlock animations, so
                            // those graphics appear without playing their entry animation.
                            tmpObj.Initialise(levelPositions[i], levels[i].isBonus, levels[i].starsNumber, levels[i].levelID, i, _withAnimation, levels[i].levelStyle);
                            levels[i].objectFromPool = tmpObj;
                        }

                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes a graphic back on the pool stack.
    /// </summary>
    private void ReturnObjectInPool(LevelGraphicScript _returningObject)
    {
        // When the stack is already full the object is not stored; only a log message is written.
        if (nextIndex < (numberOfObjectsInPool - 1))
        {
            nextIndex++;
            levelPool[nextIndex] = _returningObject;
        }
        else
        {
            Debug.Log("doslo je do nekog strasnog problema pa se ne slaze broj objekata u pool-u");
        }
    }

    /// <summary>
    /// Pops the top free graphic and clears its slot, or returns null when nextIndex is -1.
    /// </summary>
    private LevelGraphicScript GetObjectFromPool()
    {
        if (nextIndex > -1)
        {
            LevelGraphicScript tmpObj = levelPool[nextIndex];
            levelPool[nextIndex] = null;
            nextIndex--;

            return tmpObj;
        }

        return null;
    }

    /// <summary>
    /// Decides whether the current press counts as a drag and, while moving, advances the map by
    /// inertia or by easing.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            lastMousePos = Input.mousePosition;
        }
    
        if (Input.GetMouseButton(0))
        {
            // Example: on a 1920 pixel high screen the pointer must travel more than 96 pixels
            // vertically before dragging moves the map.
            if ((Mathf.Abs(lastMousePos.y - Input.mousePosition.y) > (Screen.height * 0.05f)))
            {
                enableMoveingMap = true;
            }
            else
            {
                enableMoveingMap = false;
            }
        }

        if (moving)
        {
            if (inertia)
            {
                // The speed decays toward zero, using unscaled time so the map keeps coasting
                // while the game is paused.
                speed = Mathf.SmoothDamp(speed, 0.0f, ref smoothSpeed, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime);
                Vector3 tmpPosition = thisTransform.position - Vector3.up * (speed) * Time.unscaledDeltaTime;
                thisTransform.position = tmpPosition;


                // Below the threshold the map stops where it is, without easing.
                if (Mathf.Abs(speed) < speedTreshold)
                {
                    moving = false;
                    inertia = false;
                }

                // Hitting an edge while coasting switches to easing toward the bound; smoothSpeed
                // is scaled by transferMomentumToSpeed so part of the coasting momentum carries
                // into the spring-back.
                if (mapStart.position.y > dragStart.position.y)
                {
                    inertia = false;
                    targetPosition = tmpPosition - Vector3.up * (mapStart.position.y - dragStart.position.y);
                    smoothSpeed *= transferMomentumToSpeed;
                }
                else if (mapEnd.position.y < dragEnd.position.y)
                {
                    inertia = false;
                    targetPosition = tmpPosition + Vector3.up * (dragEnd.position.y - mapEnd.position.y);
                    // transfer momentum to speed
                    smoothSpeed *= transferMomentumToSpeed;
                }

            }
            else
            {
                Vector3 tmpPosition = thisTransform.position;
                tmpPosition += Vector3.zero;

                Vector3 tmpTarget = targetPosition;// Target from closest point

				// Only y eases toward the target, capped at 25.1 units per second; x and z stay as
				// they are.
				tmpPosition.y = Mathf.SmoothDamp(tmpPosition.y, tmpTarget.y, ref smoothSpeed, smoothTime, 25.1f, Time.unscaledDeltaTime);

                thisTransform.position = tmpPosition;
            }
            // Runs every moving frame so pooled graphics follow the scroll.
            UpdateLevelGraphics(true);
        }
    }

    /// <summary>
    /// Scrolls so level _index lines up with gotoHelper, clamped so the map never leaves its
    /// window; indexes out of range are ignored.
    /// </summary>
    public void GoTo(int _index, bool _spawn = false)
    {
        if (_index > -1 && _index < levelPositions.Length)
        {
            if (levelPositions[_index] != null)
            {
                targetPosition = thisTransform.position + Vector3.zero;
                // Example: level at y 40 and helper at y 5 give a move of -35; if that would lift
                // mapStart above dragStart, the move is cut to exactly meet it.
                float moveFactor = -levelPositions[_index].position.y + gotoHelper.position.y;
                if (mapStart.position.y + moveFactor > dragStart.position.y)
                {
                    moveFactor = dragStart.position.y - mapStart.position.y;
                }
                else if (mapEnd.position.y + moveFactor < dragEnd.position.y)
                {
                    moveFactor = dragEnd.position.y - mapEnd.position.y;
                }

                targetPosition.y += moveFactor;

                // _spawn jumps at once; otherwise Update eases there, since moving is set while
                // targetPosition is already in place.
                if (_spawn)
                {
                    thisTransform.position = targetPosition;
                }
                else
                {
                    moving = true;
                }


            }
        }
    }

    /// <summary>
    /// Adds a star to a just-won level and, on its first star, opens the levels, bonuses,
    /// characters and scenery it controls, staggering the animations.
    /// </summary>
    public void LevelWon(int index)
    {
        // A star is added only when the level has none yet, or when it is a bonus level with fewer
        // than three.
        if ((levels[index].starsNumber == 0) || (levels[index].isBonus && levels[index].starsNumber < 3))
        {
            float currentWaitTime = 0;
            mapCanvas.blocksRaycasts = false;

            // add stars
            levels[index].objectFromPool.AddStar(levels[index].starsNumber);

            // particles for star
            ParticleSystem tmpParticles = Instantiate(particlesLevelWon);
            tmpParticles.gameObject.AddComponent<ParticleSystemAutoDestroy>();
            tmpParticles.transform.position = levels[index].transform.position;
            
            // Unlock animations wait until the star animation has had levelAddStarTime.
            currentWaitTime += levelAddStarTime;

            // potrebno je azurirati staru vrednost levela
            levels[index].starsNumber += 1;
            // The new save code is 2 plus stars plus 2 for bonus: a normal level with its first
            // star saves 3, and a bonus level reaching 2 stars saves 6, matching the codes read in
            // Start.
            int tmpResult = 1 + 1 + levels[index].starsNumber;
            tmpResult += levels[index].isBonus ? 2 : 0;
            PreviewLabs.PlayerPrefs.SetInt(levels[index].levelID, tmpResult);
            ProfileManager.SaveAtEndOfFrame();

            LevelScript tmpLevelScript;
            Vector3 tmpPos;
            bool helpShow = false;

            // Unlocks happen only on the first star; later bonus stars only update the saved code.
            if (levels[index].starsNumber == 1)
            {

                if(levels[index].activateCharacterOnMap != null){
                    levels[index].activateCharacterOnMap.ShowCharacter();
                }

                                
                if(levels[index].deactivateCharacterOnMap != null){
                    levels[index].deactivateCharacterOnMap.ClearCharacter();
                }

                // Enable targets are saved as code 1 and their animations are spaced
                // levelActivateTime apart, after the star delay.
                for (int i = 0; i < levels[index].enableLevel.Length; i++)
                {
                    PreviewLabs.PlayerPrefs.SetInt(levels[index].enableLevel[i].levelID, 1);
                    ProfileManager.SaveAtEndOfFrame();
                    tmpPos = new Vector3();
                    tmpPos = mapEnd.position;
                    tmpPos.y = levelPositions[levels[index].enableLevel[i].levelIndex].position.y + levelOffset;
                    if (tmpPos.y > mapEnd.position.y)
                    {
                        mapEnd.position = tmpPos;
                    }

                    StartCoroutine(EnableLevelDelayed(currentWaitTime, levels[index].enableLevel[i].levelIndex));
                    currentWaitTime += levelActivateTime;
                }

                for (int i = 0; i < levels[index].activateLevel.Length; i++)
                {
                    // Opening the configured level also turns character growth on for the profile.
                    if(levels[index].activateLevel[i].levelID == characterGrowUnlockLevelID){
                        ProfileManager.allowCharacterGrow = true;
                    }

                    PreviewLabs.PlayerPrefs.SetInt(levels[index].activateLevel[i].levelID, 2);
                    ProfileManager.SaveAtEndOfFrame();
                    tmpPos = new Vector3();
                    tmpPos = mapEnd.position;
                    tmpPos.y = levelPositions[levels[index].activateLevel[i].levelIndex].position.y + levelOffset;
                    if (tmpPos.y > mapEnd.position.y)
                    {
                        mapEnd.position = tmpPos;
                    }

                    StartCoroutine(UnlockLevelDelayed(currentWaitTime, levels[index].activateLevel[i].levelIndex));
                    currentWaitTime += levelActivateTime;
                }

                // activating bonus levels
                for (int i = 0; i < levels[index].enableBonusForLevel.Length; i++)
                {

                    // A bonus level keeps the stars it already has: code 4 plus stars, so 2 stars
                    // are saved as 6.
                    tmpLevelScript = levels[index].enableBonusForLevel[i];
                    PreviewLabs.PlayerPrefs.SetInt(tmpLevelScript.levelID, 4 + tmpLevelScript.starsNumber);
                    ProfileManager.SaveAtEndOfFrame();
                    tmpLevelScript.isEnabled = true;
                    tmpLevelScript.isUnlocked = true;
                    tmpLevelScript.isBonus = true;

                    if (tmpLevelScript.objectFromPool != null)
                    {
                        tmpLevelScript.objectFromPool.ActivateBonus();
                    }

                }


                // cleaning filth and planting flowers
                if (levels[index].filthCleaned.Length > 0)
                {
                    // Filth and flowers run on their own delays, not on currentWaitTime.
                    StartCoroutine(CleanFilth(index));
                }
                if (levels[index].flowerPlanted.Length > 0)
                {
                    StartCoroutine(PlantFlowers(index));
                }

                // A helpAfterLevelID of -1 means no help page follows this level.
                if (levels[index].helpAfterLevelID != -1)
                {
                    helpShow = true;
                    ProfileManager.helpText = levels[index].helpAfterLevelID;
                }


            }

            // Input stays blocked until all queued animations are due; the help screen path
            // restores it when the help is closed.
            if (helpShow)
            {
                StartCoroutine(ShowHelpDelayed(currentWaitTime));
            }
            else
            {
                StartCoroutine(AllowInteractions(currentWaitTime));
            }
        }

    }

    /// <summary>
    /// Activates the reminder after _delay when the profile value exceeds 2000 and the current
    /// level index lies between 22 and 99.
    /// </summary>
    private IEnumerator ShowReminder(float _delay){
        Debug.Log("EVO1 "+ProfileManager.evo1);
        Debug.Log("curLevel "+curLevel);
		if(ProfileManager.evo1 > 2000 && curLevel > 21 && curLevel < 100){

            yield return new WaitForSeconds(_delay);
			reminder.SetActive (true);
		}
	}

	/// <summary>
	/// After delayForFlowerParticles, spawns one self-destroying particle effect per flower object,
	/// then waits delayFlowerAfterParticles and shows the flowers.
	/// </summary>
	private IEnumerator PlantFlowers(int _levelIndex){
		yield return new WaitForSeconds (delayForFlowerParticles);

		for(int i=0; i<levels[_levelIndex].flowerPlanted.Length; i++){
			GameObject tmpParticles = Instantiate (particlesPlantFlowers);
			tmpParticles.AddComponent<ParticleSystemAutoDestroy>();
			tmpParticles.transform.position = levels[_levelIndex].flowerPlanted[i].transform.position;
		}

		yield return new WaitForSeconds(delayFlowerAfterParticles);

		for(int i=0; i<levels[_levelIndex].flowerPlanted.Length; i++){
			levels[_levelIndex].flowerPlanted[i].SetActive(true);
		}

	}

	/// <summary>
	/// Same timing as PlantFlowers, but with the filth delays, and it hides the filth objects
	/// instead.
	/// </summary>
	private IEnumerator CleanFilth(int _levelIndex){

		yield return new WaitForSeconds (delayForClearParticles);

		for(int i=0; i<levels[_levelIndex].filthCleaned.Length; i++){
			GameObject tmpParticles = Instantiate (particlesClearFilth);
			tmpParticles.AddComponent<ParticleSystemAutoDestroy>();
			tmpParticles.transform.position = levels[_levelIndex].filthCleaned[i].transform.position;
		}

		yield return new WaitForSeconds(delayClearAfterParticles);

		for(int i=0; i<levels[_levelIndex].filthCleaned.Length; i++){
			levels[_levelIndex].filthCleaned[i].SetActive(false);
		}
	}

    /// <summary>
    /// After _delay, scrolls to a level, plays the shared activation marker on it, then enables the
    /// level and returns the marker.
    /// </summary>
    private IEnumerator EnableLevelDelayed(float _delay, int _index)
    {
        yield return new WaitForSeconds(_delay);

        GoTo(_index);

        // Rewind, Sample and Stop put the marker animation back on its first frame before each new
        // run.
        levelActivateAnim.Rewind();
        levelActivateAnim.Sample();
        levelActivateAnim.Stop();
        // The marker is parented to the level so it appears at the level's position.
        levelActivatePrefab.SetParent(levelPositions[_index]);
        levelActivatePrefab.localPosition = Vector3.zero;
        levelActivateText.text = levels[_index].levelID;
        levelActivateAnim.Play();

        // One frame passes before isPlaying is polled, then the coroutine waits for the animation
        // to finish.
        yield return null;
        while (levelActivateAnim.isPlaying)
        {
            yield return null;
        }

        // enable level
        levels[_index].isEnabled = true;
        // Only enabling happens here; a graphic appears only once the level is also unlocked,
        // because UpdateLevelGraphics skips locked levels.
        UpdateLevelGraphics(false);

        // move Activate level back;
        levelActivatePrefab.position = oldActivatePosition;
    }

    /// <summary>
    /// Like EnableLevelDelayed, but it also plays the unlock sound, styles the marker for the level
    /// and unlocks the level.
    /// </summary>
    private IEnumerator UnlockLevelDelayed(float _delay, int _index)
    {
        yield return new WaitForSeconds(_delay);

        AudioCenter.instance.PlaySFX(unlockNewLevelSFX);

        GoTo(_index);

        levelActivateAnim.Rewind();
        levelActivateAnim.Sample();
        levelActivateAnim.Stop();
        levelActivatePrefab.SetParent(levelPositions[_index]);
        levelActivatePrefab.localPosition = Vector3.zero;
        levelActivateText.text = levels[_index].levelID;
        // The marker sprite is chosen by the level's style value used as an index into
        // levelStyles.
        levelActivateStyle.sprite = levelStyles[(int)levels[_index].levelStyle];
        levelActivateAnim.Play();

        yield return null;
        while (levelActivateAnim.isPlaying)
        {
            yield return null;
        }

        // enable level
        levels[_index].isEnabled = true;
        levels[_index].isUnlocked = true;

        // The level is now unlocked, so this call can give it a pooled graphic without entry
        // animation.
        UpdateLevelGraphics(false);
        // move Activate level back;
        levelActivatePrefab.position = oldActivatePosition;
    }

    /// <summary>
    /// Shows the help screen after _delay; the page comes from ProfileManager.helpText set by the
    /// caller.
    /// </summary>
    private IEnumerator ShowHelpDelayed(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        menuMgr.ShowMenu(helpScreenMenu);
    }

    /// <summary>
    /// Returns to the map, refreshes graphics and restores input at once.
    /// </summary>
    public void CloseHelp()
    {
      menuMgr.ShowMenu(mapUI);
      UpdateLevelGraphics(true);	
      StartCoroutine(AllowInteractions(0.0f));	
    }

    public void AllowInteraction()
    {
        StartCoroutine(AllowInteractions(0.0f));
    }

    /// <summary>
    /// After _delay, unblocks map input and, if a level has been played, shows at most one pop-up:
    /// daily reward first, then the rate prompt, then the coming-soon notice.
    /// </summary>
    private IEnumerator AllowInteractions(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        mapCanvas.blocksRaycasts = true;

        if (ProfileManager.curLevel != -1)
        {
			// A value of -1 means no daily reward is due.
			int tmpDaily = ProfileManager.GetDailyReward ();
            if (tmpDaily > -1)
            {
                menuMgr.ShowMenuOnTop(dailyRewardMenu);
            }
            else
            {
                if(!ProfileManager.hideRate)
				{
					// The rate prompt shows at level index 15 and at each multiple of 10 above 20:
					// 30 and 40 qualify, 25 does not.
					if (ProfileManager.curLevel == 15 || (ProfileManager.curLevel > 20 && ProfileManager.curLevel % 10 == 0))
					{
						menuMgr.ShowMenuOnTop(rateAppMenu);
                        // Leaving here keeps the coming-soon check from running on the same pass.
                        yield break;
                    }
                }

                // Shows the coming-soon notice for the level with ID "200" while showedCommingSoon
                // is false.
                if (ProfileManager.curLevelID == "200" && !ProfileManager.showedCommingSoon)
                {
                    menuMgr.ShowMenuOnTop(popUpComingSoon);

                }
            }
        }
    }

    /// <summary>
    /// Copies the chosen level's data into ProfileManager statics, which the start menu and the
    /// game scene read, then opens the start menu.
    /// </summary>
    public void StartLevel(int _index)
    {
        curLevel = _index;

        ProfileManager.curLevel = curLevel;
        ProfileManager.curLevelID = levels[curLevel].levelID;
        ProfileManager.starsNumber = levels[curLevel].starsNumber;
        
        ProfileManager.curLevelLotteryModifier = levels[curLevel].level;
        ProfileManager.characterToUnlock = levels[curLevel].characterToUnlock;

        ProfileManager.bonusEnabled = levels[curLevel].isBonus;

        menuMgr.ShowMenu(startLevelMenu);
    }

    /// <summary>
    /// Entry point that runs LoadAndStartLevel.
    /// </summary>
    public void PustiNivo()
    {
        StartCoroutine(LoadAndStartLevel());
    }

    /// <summary>
    /// Prepares the selected characters, packs their sprites into one atlas and loads the game
    /// scene, keeping the transition screen up for at least 2.5 seconds.
    /// </summary>
    private IEnumerator LoadAndStartLevel()
    {
        // Quitting stays disabled for the whole scene switch.
        QuitManager.quitEnabled = false;

        menuMgr.ShowMenu(transitionMenu);
        transitionIn = false;

        // Waits for TransitionIN so the loading below starts only once the transition screen is
        // up.
        while (!transitionIn)
        {
            yield return null;
        }

        // Started by name; after 2.5 seconds it sets continueToGame, which the final loop below
        // waits for.
        StartCoroutine("WaitWithLoad", 2.5f);

        // start loading
        charRenders = new List<SpriteRenderer>();

        // Slots 1 to 5 of usedChars are read; -1 marks an empty slot.
        int colorIndex = 1;
        while (colorIndex < 6)
        {
            int characterIndex = ProfileManager.usedChars[colorIndex];
            if (characterIndex != -1)
            {
                int charLvl = ProfileManager.characters[characterIndex].charLvl;
                // The prefab variant is charLvl / 5 capped at 4: level 12 loads variant 2, levels
                // 20 and above load variant 4.
                int characterObjId = charLvl / 5;
                if (characterObjId > 4)
                {
                    characterObjId = 4;
                }

                GameObject charObject = Instantiate(Resources.Load(ProfileManager.characters[characterIndex].fileName + characterObjId.ToString(), typeof(GameObject))) as GameObject;
                charObject.transform.SetParent(ProfileManager.activeTransform);

                // Stored by slot so the game scene can pick up the prepared objects.
                ProfileManager.preparedCharacterObjects[colorIndex] = charObject;

                // Passing true also collects renderers on inactive children, so every sprite a
                // character can show gets into the atlas.
                charRenders.AddRange(charObject.GetComponentsInChildren<SpriteRenderer>(true));
                yield return null;
            }
            colorIndex += 1;
        }

        atlasSprites = new List<SpriteInfo>();

        for (int i = charRenders.Count - 1; i > -1; i--)
        {
            tempSprite = charRenders[i].sprite;
            if (tempSprite != null)
            {
                // Sprites are deduplicated by name, so renderers sharing a sprite name get one
                // atlas entry.
                if (atlasSprites.Find(sp => sp.name == tempSprite.name) == null)
                {
                    atlasSprites.Add(new SpriteInfo(tempSprite));
                }
            }
        }

        // The list is sorted with SpriteInfo's own ordering before packing, which decides the
        // order sprites are placed in.
        atlasSprites.Sort();
        yield return null;

        List<int> heights = new List<int>();
        List<int> widths = new List<int>();

        heights.Add(0);
        widths.Add(0);

        // Every pixel is set to transparent black so nothing from the previous load remains.
        spritePixels = atlasTexture.GetPixels();

        for (int i = spritePixels.Length - 1; i > -1; i--)
        {
            spritePixels[i] = new Color(0, 0, 0, 0);
        }

        atlasTexture.SetPixels(spritePixels);

        // Shelf packing: heights[k] is the y of shelf k and widths[k] how far that shelf is
        // filled; sprites are tried on each shelf from the bottom up.
        for (int i = atlasSprites.Count - 1; i > -1; i--)
        {
            int heightIndex = 0;
            bool spriteAdded = false;

            while (!spriteAdded)
            {
                if ((widths[heightIndex] + atlasSprites[i].width) < atlasTexture.width)
                {
                    // The first sprite on an empty shelf sets its height and opens the next shelf
                    // above it. Example: a 64x100 sprite on shelf 0 gives heights [0, 101] and
                    // widths [65, 0].
                    if (widths[heightIndex] == 0)
                    {
                        heights.Add(heights[heightIndex] + atlasSprites[i].height + 1);
                        widths.Add(0);
                    }

                    tempSprite = atlasSprites[i].oldSprite;
                    // Pixels are read from the sprite's rectangle inside its source texture; Unity
                    // allows GetPixels only on readable textures.
                    spritePixels = tempSprite.texture.GetPixels((int)tempSprite.textureRect.x, (int)tempSprite.textureRect.y,
                         (int)tempSprite.textureRect.width, (int)tempSprite.textureRect.height);

                    atlasTexture.SetPixels(widths[heightIndex], heights[heightIndex],
                                                            atlasSprites[i].width, atlasSprites[i].height,
                                                            spritePixels);
                    Rect newSpritePosition = new Rect(widths[heightIndex],
                                                            heights[heightIndex],
                                                             atlasSprites[i].width, atlasSprites[i].height);

                    // The new sprite keeps the original pivot but points at its rectangle in the
                    // atlas.
                    atlasSprites[i].newSprite = Sprite.Create(atlasTexture,
                                                                            newSpritePosition,
                                                                            atlasSprites[i].pivotPoint);

                    // The extra pixel leaves a one-pixel gap between neighbouring sprites on a
                    // shelf.
                    widths[heightIndex] += atlasSprites[i].width + 1;
                    spriteAdded = true;
                }

                heightIndex++;
            }
        }

        yield return null;
        // Apply uploads the changed pixels to the GPU; before this the new sprites would show
        // stale texture data.
        atlasTexture.Apply();
        yield return null;



        // Every renderer is switched to the atlas sprite with the same name.
        for (int i = charRenders.Count - 1; i > -1; i--)
        {
            tempSprite = charRenders[i].sprite;
            if (tempSprite != null)
            {
                SpriteInfo atlasSprite = atlasSprites.Find(sp => sp.name == tempSprite.name);
                if (atlasSprite != null)
                {
                    charRenders[i].sprite = atlasSprite.newSprite;
                }
            }
        }

        yield return new WaitForSeconds(0.5f);

        string prevScene = ProfileManager.previousScene;
        prevScene = "GameScene";
		// The scene to load is always "GameScene"; "MapScene" is recorded as the previous scene.
		ProfileManager.previousScene  = "MapScene";
        AsyncOperation async = Application.LoadLevelAsync(prevScene);
        // With activation held back, Unity stops reported progress at 0.9 until
        // allowSceneActivation is set to true.
        async.allowSceneActivation = false;
        continueToGame = false;

        // The fill bar follows load progress until loading reaches 0.9 and the minimum wait has
        // passed.
        do
        {
            transitionScrip.UpdateFillBar(async.progress);
            yield return null;
        } while (async.progress < 0.9f || !continueToGame);

        transitionScrip.UpdateFillBar(1.0f);
        transitionScrip.IntroOut(0.5f);

        if (musicHolder)
        {
            MusicSourceScript tmpScript = musicHolder.GetComponent<MusicSourceScript>();
            if (tmpScript)
            {
                tmpScript.FadeOut(fadeOutTime, true);
            }
        }
        

        // Activation happens only after the bar is full, the transition is closing and the music
        // has begun fading.
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Called from outside this class when the transition screen has come in.
    /// </summary>
    public void TransitionIN()
    {
        transitionIn = true;
    }

    /// <summary>
    /// Enforces the minimum loading time by setting continueToGame after secs.
    /// </summary>
    private IEnumerator WaitWithLoad(float secs)
    {
        yield return new WaitForSeconds(secs);
        if(!continueToGame)
        {
            continueToGame = true;
        }
    }


    /// <summary>
    /// Writes code 0 and a zero score for every level, then reopens the level with ID "1" as
    /// unlocked.
    /// </summary>
    public void EraseAllLevelsData()
    {
        for (int i = (levels.Length - 1); i > -1; i--)
        {
            PreviewLabs.PlayerPrefs.SetInt(levels[i].levelID, 0);
            PreviewLabs.PlayerPrefs.SetInt(levels[i].levelID + "_Score", 0);
        }

        PreviewLabs.PlayerPrefs.SetInt("1", 2);
        PreviewLabs.PlayerPrefs.SetInt("1_Score", 0);

        ProfileManager.SaveAtEndOfFrame();

        // Deleting the key makes the next Start treat the run as a first run and play the intro
        // again.
        PreviewLabs.PlayerPrefs.DeleteKey("FirstTime");
    }

    /// <summary>
    /// Enables and unlocks every level in memory, saves code 2 for each and extends the map to the
    /// last level in the array.
    /// </summary>
    public void UnlockAllLevels()
    {

        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].isEnabled = true;
            levels[i].isUnlocked = true;
            PreviewLabs.PlayerPrefs.SetInt(levels[i].levelID, 2);
        }

        ProfileManager.SaveAtEndOfFrame();
        UpdateLevelGraphics(true);
        mapEnd.position = levelPositions[levels.Length - 1].position + Vector3.up * levelOffset;
    }

    public void UnlockRandomChar()
    {
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to
        // numberOfChars - 1 can be picked.
        ProfileManager.characters[Random.Range(0, ProfileManager.numberOfChars)].charUnlocked = true;
    }

    public void AddMoreCoins()
    {
        ProfileManager.addCoins(100000);
    }

    public void AddMoreDiamods()
    {
        ProfileManager.AddDiamonds(100);
    }

    /// <summary>
    /// Deletes every key in the preferences store and writes the change out at once.
    /// </summary>
    public void RemovePlayerPrefs()
    {
        PreviewLabs.PlayerPrefs.DeleteAll();
        PreviewLabs.PlayerPrefs.Flush();
    }

    public void SmanjiZa1AP()
    {
        ProfileManager.subtractAP(1);
    }

    /// <summary>
    /// Locks every character and sets it to level 1, then unlocks character 0 again so one
    /// character is always usable.
    /// </summary>
    public void ResetAllChars()
    {

        for (int i = 0; i < ProfileManager.numberOfChars; i++)
        {
            ProfileManager.characters[i].charUnlocked = false;
            ProfileManager.characters[i].charLvl = 1;
        }
        ProfileManager.characters[0].charUnlocked = true;
        ProfileManager.SaveCharacters();
    }

    /// <summary>
    /// Saves the profile through ProfileManager, then writes two lines per level to Levels.txt: the
    /// state code and the high score.
    /// </summary>
    public void SaveGame()
    {
        ProfileManager.SaveOrLoadGame(true);

        string path = Application.persistentDataPath + "/Levels.txt";

        using (StreamWriter sw = File.CreateText(path))
        {
            for (int i = 0; i < levels.Length; i++)
            {
                // Rebuilds the code from the flags: enabled 1, unlocked 1, bonus 2, plus stars. An
                // unlocked normal level with 1 star gives 3, the same code Start reads.
                int tmpResult = 0;
                tmpResult += levels[i].isEnabled ? 1 : 0;
                tmpResult += levels[i].isUnlocked ? 1 : 0;
                tmpResult += levels[i].isBonus ? 2 : 0;
                tmpResult += levels[i].starsNumber;
                sw.WriteLine(tmpResult.ToString());
                sw.WriteLine(levels[i].hiScore);
            }
        }
    }

    /// <summary>
    /// Loads the profile through ProfileManager, then reads Levels.txt back line pair by line pair,
    /// updating each level and its saved code.
    /// </summary>
    public void LoadGame()
    {
        ProfileManager.SaveOrLoadGame(false);

        string path = Application.persistentDataPath + "/Levels.txt";

        if (File.Exists(path))
        {
            using (StreamReader sr = File.OpenText(path))
            {
                for (int i = 0; i < levels.Length; i++)
                {
                    string tmpString = sr.ReadLine();
                    // When the file runs out of lines, the remaining levels keep their current
                    // state.
                    if (tmpString != null)
                    {
                        int tmpResult = int.Parse(tmpString);
                        // Same decoding as in Start: code 2 again leaves isBonus unchanged.
                        switch (tmpResult)
                        {
                            case 1:
                                levels[i].isEnabled = true;
                                levels[i].isUnlocked = false;
                                levels[i].isBonus = false;
                                levels[i].starsNumber = 0;
                                break;
                            case 2:
                                levels[i].isEnabled = true;
                                levels[i].isUnlocked = true;
                                levels[i].starsNumber = 0;
                                break;
                            case 3:
                                levels[i].isEnabled = true;
                                levels[i].isUnlocked = true;
                                levels[i].isBonus = false;
                                levels[i].starsNumber = 1;
                                break;
                            case 4:
                                levels[i].isEnabled = true;
                                levels[i].isUnlocked = true;
                                levels[i].isBonus = true;
                                levels[i].starsNumber = 0;
                                break;
                            case 5:
                                levels[i].isEnabled = true;
                                levels[i].isUnlocked = true;
                                levels[i].isBonus = true;
                                levels[i].starsNumber = 1;
                                break;
                            case 6:
                                levels[i].isEnabled = true;
                                levels[i].isUnlocked = true;
                                levels[i].isBonus = true;
                                levels[i].starsNumber = 2;
                                break;
                            case 7:
                                levels[i].isEnabled = true;
                                levels[i].isUnlocked = true;
                                levels[i].isBonus = true;
                                levels[i].starsNumber = 3;
                                break;
                            default:
                                levels[i].isEnabled = false;
                                levels[i].isUnlocked = false;
                                levels[i].isBonus = false;
                                levels[i].starsNumber = 0;
                                break;
                        }
                        // The loaded code is written back to the preferences store, so the next
                        // Start sees the loaded state.
                        PreviewLabs.PlayerPrefs.SetInt(levels[i].levelID, tmpResult);
                        // The line after each code is always read as that level's high score.
                        levels[i].hiScore = int.Parse(sr.ReadLine());
                    }
                }
            }
            // Saves once after all levels, then refreshes the graphics for the new unlock state.
            ProfileManager.SaveAtEndOfFrame();
            UpdateLevelGraphics(true);
        }
    }



    
}
