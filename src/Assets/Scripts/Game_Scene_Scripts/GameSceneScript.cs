/*
 * Runs one level of a chain-matching puzzle. Awake builds object pools and a doubled grid: even
 * indices hold main cells and odd indices hold the side cells that sit between them. Start then
 * reads the level text file, and PripremiNivo fills the board from it. Update calls whichever
 * phase method the gamePlayPhase delegate points at, and each phase hands over by reassigning it.
 * A turn therefore cycles through refill, character power-ups, enemy, volcano, desease and mob
 * attacks, a second refill, evaluation, hint search or shuffle, player input and chain resolution.
 * Phases share state through fields, and cells move between gameMatrix and the pool stacks instead
 * of being destroyed.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

/// <summary>
/// Most working values, such as tmpRow, tmpCol, tmpCellScript and tmpColorID, are fields shared by
/// every method, so any call may overwrite what another left in them. Phases that span several
/// frames rely on this. PhaseDesease keeps the source desease slot in tmpCol and tmpRow from the
/// frame its countdown ends until its flight lands, and PhaseCharacterPowerUp keeps the flying
/// colour in tmpColorID.
/// </summary>
public class GameSceneScript : MonoBehaviour {

    /// <summary>
    /// Indexed [col, row] on the 17 by 15 grid built in Awake. Slots where both indices are even
    /// hold main cells: play cells, plus whatever the level file puts on border columns 0 and 16
    /// and on row 14. Slots with exactly one odd index hold the side cells between two neighbouring
    /// main cells. Null means the slot is empty.
    /// </summary>
    public CellScript[,] gameMatrix;
    /// <summary>
    /// Local position of every slot, filled once in Awake; an odd index gives the point halfway
    /// between two main cells.
    /// </summary>
    public Vector3[,] positionMatrix;
    /// <summary>
    /// Only the 49 play slots (even columns 2 to 14, even rows 0 to 12) get an object; every other
    /// entry stays null. That is why board loops run row from matrixRow - 3 down to 0 and col from
    /// matrixCol - 3 down to 2 in steps of two.
    /// </summary>
    public EmptyCellScript[,] emptyCellMatrix;
    public Animation grayPlane;

    /// <summary>
    /// Cells of the chain being drawn, in the order they were added; sized for every play cell of
    /// the 7 by 7 field.
    /// </summary>
    public Chain[] chainCells;
    /// <summary>
    /// Index of the last chain cell, so -1 means no chain and chainIndex + 1 is the chain length.
    /// </summary>
    public int chainIndex = -1;
    /// <summary>
    /// Damage and link-width multiplier chosen in PhasePlayerInput from chain length: 1, 1.2, 1.5
    /// or 2.
    /// </summary>
    public float chainBonus = 1f;
    /// <summary>
    /// Colour ID (1 to 5) of the cell that started the chain; every later chain cell must have the
    /// same colour.
    /// </summary>
    public byte chainColor;
    public BonusInfoScript bonusUI;

    /// <summary>
    /// Line renderer and material taken from premadeChainLink; chainLinkOffset is scrolled to
    /// animate the link texture.
    /// </summary>
    LineRenderer chainLink;
    Material chainLinkMaterial;
    Vector2 chainLinkOffset;
    Color[] chainLinkColors;
    /// <summary>
    /// Flipped every frame, so the link texture only advances on every other frame.
    /// </summary>
    bool chainAnimed;

    /// <summary>
    /// Both start at 7 play cells per side, and Awake turns them into the doubled grid size of 15
    /// rows and 17 columns; mainCellRow and mainCellCol keep the 7.
    /// </summary>
    public int matrixRow;
    public int matrixCol;
    int mainCellRow;
    int mainCellCol;
    public GameObject premadeMainCell;
    public GameObject premadeEmptyCell;
    public GameObject gameTableRoot;

    /// <summary>
    /// Top-of-stack indices into mainCellPool and sideCellPool. Taking a cell reads the top entry
    /// and decrements; returning one increments and stores. -1 means the stack is empty.
    /// </summary>
    int mainCellPoolIndex = -1;
    int sideCellPoolIndex = -1;

    public GameObject[]       premadeCharacters;
    public float              activeCharOffset;

    /// <summary>
    /// For each colour slot, the character's rest position and the position moved toward the camera
    /// by activeCharOffset while its colour gains power from the chain.
    /// </summary>
    Vector3[]                 activeCharPos;
    Vector3[]                 inactiveCharPos;

    /// <summary>
    /// Rate per second at which a falling cell's progress grows. One step (two grid rows) finishes
    /// when progress reaches 1, so a value of 15 gives about 0.067 s per step.
    /// </summary>
    float fallingSpeed;

    public GameObject premadeChainLink;
    public Color[] premadeChainLinkColors;
    public GameObject premadeEnemyPosition;

    GameObject tmpCell;
    GameObject[] mainCellPool;
    GameObject[] sideCellPool;
    string[] txtLevelData;
    int levelStyle;
    byte tutorialExists;
    byte energyCost;
    /// <summary>
    /// Spawn weights. randomBall holds the five ball colours from the level file. randomAll repeats
    /// them in entries 0 to 4 and puts gem, key, bomb and zub weights in entries 5 to 8, which
    /// RandomCell zeroes once those items reach their caps.
    /// </summary>
    float[] randomBall;
    float[] randomAll;
    float rndGem;
    float rndKey;
    float rndBomb;
    float rndZub;
    float tmpRnd;
    float tmpBallTotal;
    /// <summary>
    /// Caps from the level file on how many gems, keys, bombs and zubs may be on the board at once.
    /// The num* counters below track the current count; they go up when an item is placed and down
    /// when one is removed.
    /// </summary>
    byte maxGem;
    byte maxKey;
    byte maxBomb;
    byte maxZub;
    byte numGem;
    byte numKey;
    byte numBomb;
    byte numZub;
    /// <summary>
    /// Counts phases within a turn. PhaseNewBalls uses the value 1 to tell the first refill
    /// (followed by power-ups) from the second (followed by evaluation). UpdateChainVisual treats 9
    /// as player input, the value reached on the normal path through the phases.
    /// </summary>
    byte playPhase;
    /// <summary>
    /// Set whenever a phase is entered, so the phase can do its one-time setup on its first frame
    /// and then clear the flag.
    /// </summary>
    bool firstTimeInPhase;
    bool gamePause;
    /// <summary>
    /// Phase method run by Update every frame. Phases hand control on by assigning another method;
    /// PauseGame keeps the interrupted one in oldGamePlayPhase.
    /// </summary>
    GamePlayPhase gamePlayPhase;
    GamePlayPhase oldGamePlayPhase;
    /// <summary>
    /// Number of valid entries in cellsThatMove, the cells set moving by the last CellsFalling
    /// call. PhaseNewBalls animates them and resets this count to 0 once all have landed.
    /// </summary>
    byte cellsMoving;
    public MovingCells[] cellsThatMove;
    int volcanoIndex;
    int targetIndex;
    int tmpRow;
    int tmpCol;
    int tmpInt;
    char tmpChar;
    float tmpXpos;
    float tmpYpos;
    byte tmpLayer1;
    byte tmpLayer2;
    byte rndColorID;
    byte tmpColorID;
    bool shouldSearch;
    bool shouldContinue;
    Vector3 tmpPos1;
    CellScript tmpCellScript;
    Vector2 touchPoint;
    RaycastHit2D touchHit;
    EmptyCellScript touchScript;
    /// <summary>
    /// Arrays indexed by colour ID 1 to 5, one slot per character position; index 0 is never
    /// filled. PWRcur counts balls collected toward PWRneed, while dmgTheory and PWRtheory preview
    /// what the chain being drawn would add.
    /// </summary>
    int[] charLvl;
    int[] charDmg;
    int[] dmgTheory;
    int[] PWRid;
    int[] PWRneed;
    int[] PWRcur;
    int[] PWRtheory;
    Animator[] charAnimator;
    Vector3[] charPositions;
    Transform[] charObject;
    /// <summary>
    /// Candidate cells for one character's power-up, collected anew for each character in
    /// PhaseCharacterPowerUp.
    /// </summary>
    EventPlanner[] newCells;
    int newCellsCounter;
    float powerUpPrepAnimation;
    /// <summary>
    /// Timed events shared by the phases. Each EventPlanner holds a target slot, a countdown and an
    /// explosion flag. PhaseFingerRelease and PhaseMob use eventNumber as a count of events, while
    /// PhaseCharacterPowerUp and PhaseEnemyAttack keep it at the last used index. PhaseVolcano and
    /// PhaseDesease use only entry 0.
    /// </summary>
    EventPlanner[] counters;
    float attackPrepTime;
    float attackChainTime;
    float attackBombTime;
    float flightBallChar;
    float flightPowerUp;
    float volcanoAttackDelay;
    float volcanoAttackFlight;
    float deseaseAttackDelay;
    float deseaseAttackFlight;
    float mobAttackFlight;
    float shuffleFlight;
    int eventNumber;
    float eventCounter;
    /// <summary>
    /// passCounters becomes true once no countdown is running, and passFlight once no flight is
    /// running; phases that wait on timed events move on only when both are true.
    /// </summary>
    bool passCounters;
    bool passFlight;
    /// <summary>
    /// Wait before the next turn in PhasePrepareNewTurn. It starts at exactly attackPrepTime, which
    /// that phase compares against to detect its first frame.
    /// </summary>
    float grayScreenCounter;
    /// <summary>
    /// Reward pairs: the ID is the levelAchivements index that GetResources adds the amount to, and
    /// -1 gives no reward.
    /// </summary>
    int crateRewardID;
    int crateReward;
    int gemRewardID;
    int gemReward;
    int keyRewardID;
    int keyReward;
    int zubRewardID;
    int zubReward;
    int obstacleRewardID;
    int obstacleReward;
    int mobRewardID;
    int mobReward;
    int enemyRewardID1;
    int enemyReward1;
    int deseaseRewardID;
    int deseaseReward;
    /// <summary>
    /// Per-level counters, which goalsID also indexes. Entries 1 to 5 count removed balls of each
    /// colour, 0 counts enemies killed, 6 crates opened, 7 field bombs, 8 gems, 12 mobs, 13
    /// obstacles, 14 zubs, 15 desease cells, 16 side cells and 19 oil cleaned. Entries 9 and 10
    /// collect rewards through GetResources.
    /// </summary>
    int[] levelAchivements;
    Vector3 enemyPosition;
    /// <summary>
    /// Flight paths, each tied to the grid slot it belongs to; the counters give how many entries
    /// are live. flyingBalls[0] also serves as the single flight used by the power-up, volcano and
    /// desease phases.
    /// </summary>
    FlyingStuff[] flyingRewards;
    int flyingRewardsCounter;
    FlyingStuff[] flyingBalls;
    int flyingBallsCounter;
    /// <summary>
    /// Time.deltaTime of the current frame, cached by Update for every phase method.
    /// </summary>
    float dT;
    /// <summary>
    /// Cleared at level start and whenever a desease cell is destroyed, and set again at the end of
    /// PhaseDesease. Desease therefore spreads only in a cycle that follows a turn in which none
    /// was destroyed.
    /// </summary>
    bool spreadDesease;
    /// <summary>
    /// Board snapshots taken by PhaseEnemyAttack, with their counts below. PhaseVolcano,
    /// PhaseDesease and PhaseMob read existingVolcano, existingDesease and existingMobs later in
    /// the same cycle, so the enemy phase has to run first. existingRegularCells and
    /// existingPowerCells are reused as scratch candidate lists by later phases.
    /// </summary>
    EventPlanner[] existingPowerCells;
    EventPlanner[] existingRegularCells;
    EventPlanner[] existingMobs;
    EventPlanner[] existingDesease;
    EventPlanner[] existingVolcano;
    int existingPowerCellsCounter;
    int existingRegularCellsCounter;
    int existingMobsCounter;
    int existingDeseaseCounter;
    int existingVolcanoCounter;
    byte numMob;
    byte numDesease;
    byte numVolcano;
    /// <summary>
    /// characterCells[1..5] are hidden cells that serve as the projectile carrying a character's
    /// power-up onto the board. enemyCells are five projectiles for enemy attacks, one per attack
    /// index.
    /// </summary>
    CellScript[] characterCells;
    CellScript[] enemyCells;
    public GameObject premadeEnemy;
    EnemyScript[] enemies;
    /// <summary>
    /// Index of the enemy being fought. It equals numberOfEnemies once all are dead, which every
    /// access to enemies checks before indexing.
    /// </summary>
    byte numberOfEnemies;
    byte curentEnemy;
    public GameObject enemyMapRoot;
    EnemyCameraScript enemyCamScript;
    public float enemiesOffset;
    float enemyAttackDelay;
    float enemyAttackFlight;
    /// <summary>
    /// Moves allowed by the level file. numberOfMoves counts down from this value, and while the
    /// two are equal no move has been made yet; tutorials and free restarts test for that.
    /// </summary>
    byte goalMoves;
    byte numberOfGoals;
    /// <summary>
    /// goalsID indexes levelAchivements and goalsQty holds the target. goalOldQty and goalCheck let
    /// PhaseTurnResolving update a goal holder only when its count changes, and stop once the goal
    /// is met.
    /// </summary>
    byte[] goalsID;
    byte[] goalsQty;
    int[] goalOldQty;
    bool[] goalCheck;
    byte numberOfMoves;
    bool winConditions;
    /// <summary>
    /// hintCells is the chain shown as a hint and, on tutorial moves, the only chain accepted.
    /// tutorialCells and tutorialCells2 are the fixed chains from the level file for the first two
    /// moves.
    /// </summary>
    Chain[] hintCells;
    bool hintFoundFirst;
    bool hintConvertorInside;
    Chain[] tutorialCells;
    Chain[] tutorialCells2;
    public TutorialCursorScript tutorialCursor;
    /// <summary>
    /// Filled by PhaseHintSearch for shuffling: movableCells[i] is the cell that stood at
    /// cellPositions[i] until the shuffle deals those positions out at random.
    /// </summary>
    List<CellScript> movableCells;
    List<Chain> cellPositions;
    int movableCellsCount;
    bool showHint;
    /// <summary>
    /// Shuffles since the last resolved turn; PhaseHintSearch ends the level as lost once this
    /// exceeds 5.
    /// </summary>
    byte shuffleCounter;
    public GameObject goalsListUI;
    public GameObject premadeGoalHolder;
    public GameObject premadeIntroGoalHolder;
    public GameObject introHorizontalPlacer;
    GoalHolderScript[] goalHolders;
    public Sprite[] achivmentPictures;
    public CharacterInfoScript charInfo;
    public ParticleSystem[] parentParticle;
    public ParticleSystem[] elementParticle;
    public TransitionScript transitionScreen;
    bool startMapScreen;
    public MenuManager menuMgr;
    public Menu winerScreen;
    public Menu loserScreen;
    public Menu popUpEnergy;
    public Menu gameStartMenu;
    public Menu moreMovesMenu;
    public Menu popUpCoinsMenu;
    public Menu topUIMenu;
    public Menu helperMenu;
    public Menu optionsMenu;
    public Text[] allTexts;
    public GameSceneMessages uiMessages;
    public ParticleSystem winnerParticleSystem;
    public GameObject sideCellBreakParticles;
    public GameObject sideCellDestroyParticles;
    Animator thisAnimator;
    int animatorPopHash;
    int animatorShakeLowHash;
    int animatorShakeHighHash;
    int animatorZoomHash;
    int levelsPerBombLevel;
    int levelsPerConverter;
    public GameObject enemyPrize;
    public Text enemyPrizeAmount;
    public GameObject coinPrize;
    public Text coinPrizeAmount;
    int coinPrizeCurrent;
    public GameObject tokenPrize;
    public Text tokenPrizeAmount;
    int tokenPrizeCurrent;
    /// <summary>
    /// Multiplier GetResources applies to rewards with ID 10, read from the profile in Awake.
    /// </summary>
    int lotteryModifier;
    AudioSource musicSrc;
    public AudioClip[] levelMusic;
    MusicSourceScript musicFade;
    public float fadeOutTime;
    /// <summary>
    /// Blocks PauseGame during win, loss and out-of-moves handling; PhaseNewBalls clears it every
    /// frame it runs.
    /// </summary>
    bool pauseDisabled;
    string levelForAnalytics;
    public GameObject immuneWarningParticles;
    /// <summary>
    /// Spacing between main cells in world units. Awake sets it to 0.86 before laying out
    /// positions, and new cells begin falling one cellDistance above row 0.
    /// </summary>
    float cellDistance = 1f;
    /// <summary>
    /// Offsets in main-cell steps, paired index by index with areaBombY and doubled before being
    /// added to a slot. Entries 0 to 3 are the four orthogonal neighbours, entries 4 to 7 the
    /// diagonals, and later entries reach further out. Code that targets side cells adds them
    /// undoubled, which lands on the slot between the two cells.
    /// </summary>
    int[] areaBombX = new int[] { 0, -1, 0, 1, -1, -1, 1, 1, 0, -2, 0, 2, -1, -2, -2, -1, 1, 2, 2, 1, 0, -2, -3, -2, 0, 2, 3, 2, -1, -3, -3, -1, 1, 3, 3, 1, 0, -2, -3, -4, -3, -2, 0, 2, 3, 4, 3, 2, -1, -2, -3, -4, -4, -4, -4, -3, -2, -1, 1, 2, 3, 4, 4, 4, 4, 3, 2, 1, 0, -3, -4, -5, -4, -3, 0, 3, 4, 5, 4, 3, -1, -2, -5, -5, -5, -5, -2, -1, 1, 2, 5, 5, 5, 5, 2, 1, 0, -3, -4, -5, -6, -5, -4, -3, 0, 3, 4, 5, 6, 5, 4, 3, -1, -2, -4, -5, -6, -6, -6, -6, -5, -4, -2, -1, 1, 2, 4, 5, 6, 6, 6, 6, 5, 4, 2, 1, -3, -6, -6, -3, 3, 6, 6, 3, -4, -5, -6, -6, -5, -4, 4, 5, 6, 6, 5, 4, -5, -6, -6, -5, 5, 6, 6, 5, -6, -6, 6, 6 };
    int[] areaBombY = new int[] { 1, 0, -1, 0, 1, -1, -1, 1, 2, 0, -2, 0, 2, 1, -1, -2, -2, -1, 1, 2, 3, 2, 0, -2, -3, -2, 0, 2, 3, 1, -1, -3, -3, -1, 1, 3, 4, 3, 2, 0, -2, -3, -4, -3, -2, 0, 2, 3, 4, 4, 3, 2, 1, -1, -2, -3, -4, -4, -4, -4, -3, -2, -1, 1, 2, 3, 4, 4, 5, 4, 3, 0, -3, -4, -5, -4, -3, 0, 3, 4, 5, 5, 2, 1, -1, -2, -5, -5, -5, -5, -2, -1, 1, 2, 5, 5, 6, 5, 4, 3, 0, -3, -4, -5, -6, -5, -4, -3, 0, 3, 4, 5, 6, 6, 5, 4, 2, 1, -1, -2, -4, -5, -6, -6, -6, -6, -5, -4, -2, -1, 1, 2, 4, 5, 6, 6, 6, 3, -3, -6, -6, -3, 3, 6, 6, 5, 4, -4, -5, -6, -6, -5, -4, 4, 5, 6, 6, 5, -5, -6, -6, -5, 5, 6, 6, -6, -6, 6 };
    /// <summary>
    /// Sizes of consecutive groups of areaBombX/Y entries; reading j groups uses the sum of the
    /// first j sizes. One group is the 4 orthogonals, two groups the 8 neighbours, three groups 12
    /// offsets. ProcessBomb and the converter choose the number of groups from character level.
    /// </summary>
    int[] areaBombLookUP = new int[] { 4, 4, 4, 8, 8, 8, 12, 20, 12, 16, 16, 24, 8, 12, 8, 4 };
    /// <summary>
    /// Help text index from the level info line, or -1 when absent. StartLevel shows it on a level
    /// that has no stars yet.
    /// </summary>
    int helperIndex = -1;

    /// <summary>
    /// Sizes pools and arrays from the 7 by 7 play field, creates the pooled main cells and the
    /// play-slot objects, and sets timing and reward constants. Start depends on matrixRow and
    /// matrixCol already holding the doubled sizes set here.
    /// </summary>
    void Awake()
    {
        // When a transition canvas from the previous scene is still alive, point it at this
        // scene's main camera.
        if (GameObject.Find("TransitionCanvas2"))
        {
            Canvas transitionCanvas = GameObject.Find("TransitionCanvas2").GetComponent<Canvas>();
            transitionCanvas.worldCamera = Camera.main;
        }

        fallingSpeed = 15;
        matrixRow = 7;
        matrixCol = 7;
        mainCellCol = matrixCol;
        mainCellRow = matrixRow;
        levelsPerBombLevel = 3;
        levelsPerConverter = 3;
        // Sized from the 7 by 7 field before matrixRow and matrixCol are doubled below, so at most
        // 49 cells can be moving or in a chain at once.
        cellsThatMove = new MovingCells[matrixRow * matrixCol];
        chainCells = new Chain[matrixRow * matrixCol];
        // Side slots: (2 * 7 + 1) * 7 = 105 array entries. The objects themselves are created in
        // Start, one for each side cell in the level file.
        int sizeOfSideCellPool = (2 * matrixCol + 1) * matrixRow;
        sideCellPool = new GameObject[sizeOfSideCellPool];
        // (7 + 4) * (7 + 3) = 110 pooled main cells, more than the 9 by 8 = 72 main-cell slots of
        // the grid; the flight and snapshot arrays share this size.
        int sizeOfMainCellPool = (matrixCol + 4) * (matrixRow + 3);
        mainCellPool = new GameObject[sizeOfMainCellPool];
        flyingBalls = new FlyingStuff[sizeOfMainCellPool];
        flyingRewards = new FlyingStuff[sizeOfMainCellPool];

        existingDesease = new EventPlanner[sizeOfMainCellPool];
        existingMobs = new EventPlanner[sizeOfMainCellPool];
        existingVolcano = new EventPlanner[sizeOfMainCellPool];
        existingPowerCells = new EventPlanner[sizeOfMainCellPool];
        existingRegularCells = new EventPlanner[3 * sizeOfMainCellPool];
        
        // Fills the stack; mainCellPoolIndex ends at 109, the top entry.
        for (int i = 0; i < sizeOfMainCellPool; i++)
        {
            mainCellPool[i] = Instantiate(premadeMainCell);
            mainCellPool[i].name = "MainCell" + i.ToString();
            mainCellPool[i].transform.SetParent(gameTableRoot.transform, false);
            mainCellPoolIndex++;
        }
        // Doubles the grid so side cells get their own slots: 2 * (7 + 1) - 1 = 15 rows and 2 * (7
        // + 2) - 1 = 17 columns. This adds one main row below the field and one main column on
        // each side (columns 0 and 16).
        matrixRow = 2 * (matrixRow + 1) - 1;
        matrixCol = 2 * (matrixCol + 2) - 1;
        gameMatrix = new CellScript[matrixCol, matrixRow];
        positionMatrix   = new Vector3[matrixCol, matrixRow];
        emptyCellMatrix = new EmptyCellScript[matrixCol, matrixRow];

        cellDistance = 0.86f;
        for (int row = 0; row < matrixRow; row++)
        {
            for (int col = 0; col < matrixCol; col++)
            {
                // x = (-0.25 * 16 + col / 2) * 0.86 centres column 8 at 0 and puts main columns
                // 0.86 apart, with side slots halfway between. y = -(row / 2) * 0.86 puts row 0 at
                // the top and grows downward. Example: slot (12, 4) sits at (1.72, -1.72, 0).
                positionMatrix[col, row] = new Vector3((-0.25f * (matrixCol - 1) + (float)col/2) * cellDistance, (-1 * ((float)row / 2)) * cellDistance, 0);
            }
        }
        // The prefab collider is resized before instancing, so every play slot gets a touch box
        // one cell across.
        BoxCollider2D emptyCellCollider = premadeEmptyCell.GetComponent<BoxCollider2D>();
        emptyCellCollider.size = new Vector2(cellDistance, cellDistance);
        // Play slots only: rows 0 to 12 and columns 2 to 14 in steps of two, giving 7 by 7 objects
        // named col_row.
        for (int row = 0; row < matrixRow - 2; row = row + 2)
        {
            for (int col = 2; col < matrixCol - 2; col = col + 2)
            {
                tmpCell = Instantiate(premadeEmptyCell);
                tmpCell.name = col.ToString() + "_" + row.ToString();
                tmpCell.transform.SetParent(gameTableRoot.transform, false);
                tmpCell.transform.localPosition = positionMatrix[col, row];
                emptyCellMatrix[col, row]       = tmpCell.GetComponent<EmptyCellScript>();
                emptyCellMatrix[col, row].SetPosition(col, row);
            }
        }

        chainLink = premadeChainLink.GetComponent<LineRenderer>();
        chainLinkMaterial = premadeChainLink.GetComponent<Renderer>().material;
        chainLinkColors = new Color[4];
        // Copies up to four link colours from the inspector. A missing or short array throws, and
        // the catch falls back to white for that tier.
        for (int i = 0; i < 4; i++)
        {
            try
            {
                chainLinkColors[i] = premadeChainLinkColors[i];
            }
            catch
            {
                chainLinkColors[i] = new Color(1, 1, 1);
            }
        }

        // 4 * 7 * 7 = 196 event slots, shared by chain pops and the explosions a chain sets off.
        counters = new EventPlanner[4 * mainCellCol * mainCellRow];

        int sizeOfPlayerCells = 6;
        charPositions = new Vector3[sizeOfPlayerCells];
        // Timings in seconds. Chain pops begin attackPrepTime after release and are
        // attackChainTime apart, and each step of a blast adds attackBombTime. The *Delay values
        // are countdowns before an attack, and the *Flight values are travel times.
        attackPrepTime = 0.2f;
        attackChainTime = 0.07f;
        attackBombTime = 0.05f;
        flightBallChar = 0.5f;
        flightPowerUp = 0.5f;
        enemyAttackDelay = 0.5f;
        enemyAttackFlight = 0.7f;
        volcanoAttackDelay = 0.5f;
        volcanoAttackFlight = 0.3f;
        deseaseAttackDelay = 0.5f;
        deseaseAttackFlight = 0.5f;
        mobAttackFlight = 0.5f;
        shuffleFlight = 0.1f;
        // Reward IDs index levelAchivements; -1 means no reward, as handled in GetResources.
        crateRewardID = 9;
        crateReward = 1;
        gemRewardID = 10;
        gemReward = 5;
        keyRewardID = 9;
        keyReward = 1;
        zubRewardID = -1;
        zubReward = 2;
        obstacleRewardID = -1;
        obstacleReward = 0;
        mobRewardID = -1;
        mobReward = 2;
        enemyRewardID1 = 10;
        enemyReward1 = 5;
        deseaseRewardID = -1;
        deseaseReward = 2;
        lotteryModifier = ProfileManager.curLevelLotteryModifier;

        levelAchivements = new int[20];
        enemyPosition = premadeEnemyPosition.transform.position;

        // Five hidden cells parked at the enemy position and reused as enemy attack projectiles,
        // one per attack index.
        enemyCells = new CellScript[5];
        for (int i = 0; i < 5; i++)
        {
            tmpCell = Instantiate(premadeMainCell);
            tmpCell.name = "EnemyCell" + i.ToString();
            tmpCell.transform.SetParent(gameTableRoot.transform, false);
            tmpCell.transform.position = enemyPosition;
            enemyCells[i] = tmpCell.GetComponent<CellScript>();
            enemyCells[i].HideCell();
        }

        enemyCamScript = enemyMapRoot.GetComponent<EnemyCameraScript>();

        // Placeholder three-cell hint; PhaseHintSearch replaces it every turn.
        hintCells = new Chain[3];
        movableCells = new List<CellScript>();
        cellPositions = new List<Chain>();
    }

    /// <summary>
    /// Reads the level file and builds everything specific to the level. File line numbers below
    /// use the doubled matrixRow of 15 and the mainCellRow of 7, so each index is a fixed line. For
    /// example, 3 * 7 + 15 = 36 is the base for the data that follows the board maps.
    /// </summary>
    void Start()
    {
        // Creates the shared manager objects from Resources when the scene starts without them,
        // such as when it is run directly.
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
        // A level ID of "-1" means none was chosen; fall back to level 4 as an unplayed level.
        if (ProfileManager.curLevelID == "-1")
        {
            ProfileManager.curLevelID = "4";
            ProfileManager.curLevel = 0;
            ProfileManager.starsNumber = 0;
        }

        // Numeric IDs are zero-padded for analytics, so "4" becomes "Level_004"; other IDs are
        // appended as they are.
        int levelNumber;
        if (int.TryParse(ProfileManager.curLevelID, out levelNumber))
        {
            levelForAnalytics = string.Format("Level_{0:D3}", levelNumber);
        }
        else
        {
            levelForAnalytics = "Level_" + ProfileManager.curLevelID;
        }
        AnalyticsManager.Instance.LevelStart(levelForAnalytics, ProfileManager.starsNumber);

        GameObject musicObj = GameObject.Find("Music");
        if (musicObj)
        {
            musicSrc = musicObj.GetComponent<AudioSource>();
            musicFade = musicObj.GetComponent<MusicSourceScript>();

            if (musicSrc)
            {
                // Advances to the next track, wrapping to 0 past the end, and stores the choice in
                // the profile so the next level continues the rotation.
                ProfileManager.lastLevelMusic++;
                if (ProfileManager.lastLevelMusic >= levelMusic.Length)
                {
                    ProfileManager.lastLevelMusic = 0;
                }
                musicSrc.clip = levelMusic[ProfileManager.lastLevelMusic];
            }
        }

        thisAnimator            = GetComponent<Animator>();
        animatorPopHash         = Animator.StringToHash("Pop");
        animatorShakeHighHash   = Animator.StringToHash("ShakeHigh");
        animatorShakeLowHash    = Animator.StringToHash("ShakeLow");
        animatorZoomHash        = Animator.StringToHash("Zoom");

        // When the previous scene is the level editor, the level is read from its file on disk by
        // path; otherwise the TextAsset is loaded from Resources by level ID. Lines are split on
        // newline only.
        string allLines = string.Empty;
        if (ProfileManager.previousScene == "LevelEditor")
        {
            StreamReader strReader = new StreamReader("Assets/Resources/Levels/Level_" + ProfileManager.curLevelID + ".txt");
            allLines = strReader.ReadToEnd();
            strReader.Close();
        }
        else
        {
            TextAsset tmpTextAsset = Resources.Load("Levels/Level_" + ProfileManager.curLevelID) as TextAsset;
            allLines = tmpTextAsset.text;
        }
        txtLevelData = allLines.Split('\n');
        for (int row = 3; row < 3 + matrixRow - 1; row++)
        {
            for (int col = 2 - row % 2; col < matrixCol - 1; col = col + 2)
            {
                if (!txtLevelData[row][col].Equals('0'))
                {
                    sideCellPoolIndex++;
                    tmpCell = Instantiate(premadeMainCell);
                    tmpCell.name = "SideCell" + sideCellPoolIndex.ToString();
                    tmpCell.transform.SetParent(gameTableRoot.transform, false);
                    sideCellPool[sideCellPoolIndex] = tmpCell;
                }
            }
        }

        // Six slots so colour IDs 1 to 5 index directly; slot 0 stays unused.
        randomBall = new float[5];
        randomAll = new float[9]; 
        int i = 6;
        charLvl = new int[i];
        charDmg = new int[i];
        dmgTheory = new int[i];
        PWRid = new int[i];
        PWRneed = new int[i];
        PWRcur = new int[i];
        PWRtheory = new int[i];
        charAnimator = new Animator[i];
        inactiveCharPos = new Vector3[i];
        activeCharPos = new Vector3[i];
        charObject = new Transform[i];
        characterCells = new CellScript[i];

        newCells = new EventPlanner[matrixCol];
        powerUpPrepAnimation = 0.5f;

        // Fills each character slot from the profile; a usedChars value of -1 leaves the slot
        // empty.
        for (int tmpN = 1; tmpN < i; tmpN++)
        {
            tmpInt = ProfileManager.usedChars[tmpN];
            if (tmpInt != -1)
            {
                charLvl[tmpN] = ProfileManager.characters[tmpInt].charLvl;
                // Damage is looked up in the character's per-level charDamage table.
                charDmg[tmpN] = ProfileManager.characters[tmpInt].charDamage[charLvl[tmpN]];
                PWRid[tmpN] = ProfileManager.characters[tmpInt].powerUpID;
                PWRneed[tmpN] = 10;
                PWRcur[tmpN] = 0;

                charPositions[tmpN] = premadeCharacters[tmpN].transform.position;
                // Reuses a character object already prepared by the profile; otherwise it loads
                // the prefab named fileName plus level / 5, so level 7 loads variant 1.
                if (ProfileManager.preparedCharacterObjects[tmpN] != null)
                {
                    charObject[tmpN] = ProfileManager.preparedCharacterObjects[tmpN].transform;
                }
                else
                {
                    charObject[tmpN] = (Instantiate(Resources.Load(ProfileManager.characters[tmpInt].fileName + (charLvl[tmpN] / 5).ToString(), typeof(GameObject))) as GameObject).transform;
                }
                charObject[tmpN].position = charPositions[tmpN];
                charAnimator[tmpN] = charObject[tmpN].GetComponent<Animator>();
                // Stores the rest position, and the active position moved activeCharOffset along
                // Vector3.back, toward the camera.
                inactiveCharPos[tmpN] = charObject[tmpN].position + Vector3.zero;
                activeCharPos[tmpN] = inactiveCharPos[tmpN] + Vector3.back * activeCharOffset;

                // Hidden projectile for this character's power-up, placed one unit in front of the
                // character and given its colour and power-up ID.
                tmpCell = Instantiate(premadeMainCell);
                tmpCell.name = "CharacterCell" + tmpN.ToString();
                tmpCell.transform.SetParent(gameTableRoot.transform, false);
                tmpCell.transform.position = charPositions[tmpN] - Vector3.forward;
                characterCells[tmpN] = tmpCell.GetComponent<CellScript>();
                characterCells[tmpN].colorID = (byte)tmpN;
                characterCells[tmpN].powerUpID = PWRid[tmpN];
                characterCells[tmpN].HideCell();
                // Uses sprite index 2 * (slot + power-up ID * 5); for example, slot 2 with
                // power-up 1 uses usedSprites[14].
                charInfo.SetSprite(tmpN, characterCells[tmpN].usedSprites[2 * (tmpN + PWRid[tmpN] * 5)]);
            }
            else
            {
                // Empty slot. Balls of this colour still deal charDmg 55, but with PWRid -1 they
                // fly to the enemy and build no power.
                charLvl[tmpN] = 0;
                charDmg[tmpN] = 55;
                PWRid[tmpN] = -1;
                PWRneed[tmpN] = 0;
                PWRcur[tmpN] = 0;
            }
        }

        numberOfEnemies = byte.Parse(txtLevelData[3 * mainCellRow + matrixRow + 14]);
        enemies = new EnemyScript[numberOfEnemies];
        for (i = 0; i < numberOfEnemies; i++)
        {
            string[] enemyLevelData = txtLevelData[3 * mainCellRow + matrixRow + 17 + i].Split(',');
            // A bad enemy line is only logged, and the loop moves on to the next enemy.
            try
            {
                tmpCell = Instantiate(premadeEnemy);
                tmpCell.name = "Enemy" + i.ToString();
                tmpCell.transform.SetParent(enemyMapRoot.transform, false);
                enemies[i] = tmpCell.GetComponent<EnemyScript>();
                // Enemies are placed enemiesOffset apart on the enemy map.
                enemies[i].Initialize(byte.Parse(enemyLevelData[0]), int.Parse(enemyLevelData[1]), byte.Parse(enemyLevelData[2]), byte.Parse(enemyLevelData[3]), byte.Parse(enemyLevelData[4]), byte.Parse(enemyLevelData[5]), i * enemiesOffset, 0);
            }
            catch
            {
                Debug.Log("nije lepo ucitao neprijatelje");
            }
        }

        string[] levelInfoData = txtLevelData[1].Split(',');
        levelStyle = int.Parse(levelInfoData[0]);
        tutorialExists = byte.Parse(levelInfoData[1]);
        energyCost = byte.Parse(levelInfoData[2]);
        if (levelInfoData.Length > 3)
        {
            helperIndex = int.Parse(levelInfoData[3]);
        }
        ProfileManager.curLevelEnergyCost = energyCost;

        string[] tmpLevelInfo = txtLevelData[3 * mainCellRow + matrixRow + 10].Split(',');
        tmpBallTotal = 0;
        for (i = 0; i < 5; i++)
        {
            try
            {
                randomBall[i] = float.Parse(tmpLevelInfo[i]);
                randomAll[i] = randomBall[i];
            }
            catch
            {
                randomBall[i] = 0;
                randomAll[i] = 0;
            }
            tmpBallTotal += randomBall[i];
        }

        tmpLevelInfo = txtLevelData[3 * mainCellRow + matrixRow + 12].Split(',');
        try
        {
            rndGem = float.Parse(tmpLevelInfo[0]);
            maxGem = byte.Parse(tmpLevelInfo[1]);
            rndKey = float.Parse(tmpLevelInfo[2]);
            maxKey = byte.Parse(tmpLevelInfo[3]);
            rndBomb = float.Parse(tmpLevelInfo[4]);
            maxBomb = byte.Parse(tmpLevelInfo[5]);
            rndZub = float.Parse(tmpLevelInfo[6]);
            maxZub = byte.Parse(tmpLevelInfo[7]);
        }
        catch
        {
            Debug.Log("Nije ucitao dobro verovatnoce za GEM, KEY...");
        }

        goalMoves = byte.Parse(txtLevelData[3 * mainCellRow + matrixRow + numberOfEnemies + 18]);

        byte tmpStarsNumber = ProfileManager.starsNumber;
        if (tmpStarsNumber == 3)
        {
            tmpStarsNumber = 2;
        }
        if (!ProfileManager.bonusEnabled)
        {
            tmpStarsNumber = 0;
        }
        tmpLevelInfo = txtLevelData[3 * mainCellRow + matrixRow + numberOfEnemies + 20 + tmpStarsNumber].Split(',');
        // Goals come as ID,quantity pairs, so an odd trailing value is ignored.
        numberOfGoals = (byte)(tmpLevelInfo.Length / 2);
        goalsID = new byte[numberOfGoals];
        goalsQty = new byte[numberOfGoals];
        goalHolders = new GoalHolderScript[numberOfGoals];
        goalCheck = new bool[numberOfGoals];
        goalOldQty = new int[numberOfGoals];
        // Each goal gets a holder in the top bar and another in the level intro, both showing the
        // goal's picture and quantity.
        for (i = 0; i < numberOfGoals; i++)
        {
            goalsID[i] = byte.Parse(tmpLevelInfo[2 * i]);
            goalsQty[i] = byte.Parse(tmpLevelInfo[2 * i + 1]);
            GameObject newGoal;
            newGoal = Instantiate(premadeGoalHolder);
            newGoal.transform.SetParent(goalsListUI.transform, false);
            goalHolders[i] = newGoal.GetComponent<GoalHolderScript>();
            goalHolders[i].Initialise(achivmentPictures[goalsID[i]], tmpLevelInfo[2 * i + 1]);
            newGoal = Instantiate(premadeIntroGoalHolder);
            newGoal.transform.SetParent(introHorizontalPlacer.transform, false);
            newGoal.GetComponent<LevelIntroGoalHolderScript>().Initialise(achivmentPictures[goalsID[i]], tmpLevelInfo[2 * i + 1]);
        }

        if (tutorialExists > 0)
        {
            tmpLevelInfo = txtLevelData[3 * mainCellRow + matrixRow + numberOfEnemies + 24].Split(',');
            tutorialCells = new Chain[tmpLevelInfo.Length / 2];
            for (i = 0; i < tutorialCells.Length; i++)
            {
                tutorialCells[i] = new Chain(int.Parse(tmpLevelInfo[2 * i]), int.Parse(tmpLevelInfo[2 * i + 1]));
            }
            if (tutorialExists > 1)
            {
                tmpLevelInfo = txtLevelData[3 * mainCellRow + matrixRow + numberOfEnemies + 25].Split(',');
                tutorialCells2 = new Chain[tmpLevelInfo.Length / 2];
                for (i = 0; i < tutorialCells2.Length; i++)
                {
                    tutorialCells2[i] = new Chain(int.Parse(tmpLevelInfo[2 * i]), int.Parse(tmpLevelInfo[2 * i + 1]));
                }
            }
        }

        // Builds the board, then sets entry 0 of counters and flyingBalls to idle (zero countdown,
        // finished flight). The power-up, volcano and desease phases read these entries even when
        // nothing was scheduled.
        PripremiNivo();
        LanguageManager.ChangeTexts(allTexts);
        counters[0] = new EventPlanner(0, 0, 0, 0);
        flyingBalls[0] = new FlyingStuff(0, 0, Vector3.zero);
        flyingBalls[0].isFinished = true;
    }

    /// <summary>
    /// Enables quitting and shows the top bar. On a level with no stars, it also opens the helper
    /// menu on top when the level file gave a help index.
    /// </summary>
    public void StartLevel()
    {
        QuitManager.quitEnabled = true;

        menuMgr.ShowMenu(topUIMenu);

        if (helperIndex != -1 && ProfileManager.starsNumber == 0)
        {
            ProfileManager.helpText = helperIndex;
            menuMgr.ShowMenuOnTop(helperMenu);
        }
    }

    /// <summary>
    /// Builds the board from the level file and resets per-level counters and phase state.
    /// ResetGame calls it too, so it takes every cell from the pools and expects them refilled.
    /// </summary>
    public void PripremiNivo()
    {
        numBomb = 0;
        numGem = 0;
        numKey = 0;
        numZub = 0;

        spreadDesease = false;
        numDesease = 0;
        numMob = 0;
        numVolcano = 0;
        cellsMoving = 0;
        playPhase = 0;
        // The cycle starts with a refill, whose first pass continues to character power-ups.
        gamePlayPhase = new GamePlayPhase(PhaseNewBalls);
        firstTimeInPhase = true;
        for (int row = 0; row < mainCellRow + 1; row++)
        {
            tmpRow = 2 * row;
            for (int col = 0; col < mainCellCol + 2; col++)
            {
                tmpCol  = 2 * col;
                tmpChar = txtLevelData[3 + tmpRow][tmpCol];
                // Reset before the switch, so only an 'E' marks a play slot as environment.
                if (emptyCellMatrix[tmpCol, tmpRow] != null)
                {
                    emptyCellMatrix[tmpCol, tmpRow].isEnvironment = false;
                }
                if (!tmpChar.Equals('N'))
                {
                    // Pops a main cell from the pool stack.
                    tmpCell = mainCellPool[mainCellPoolIndex];
                    mainCellPool[mainCellPoolIndex] = null;
                    mainCellPoolIndex--;
                    tmpCell.transform.localPosition = positionMatrix[tmpCol, tmpRow];
                    gameMatrix[tmpCol, tmpRow] = tmpCell.GetComponent<CellScript>();
                    try
                    {
                        tmpLayer1 = byte.Parse(txtLevelData[4 + matrixRow + row][col].ToString());
                    }
                    catch
                    {
                        tmpLayer1 = 0;
                    }
                    try
                    {
                        tmpLayer2 = byte.Parse(txtLevelData[6 + matrixRow + mainCellRow + row][col].ToString());
                    }
                    catch
                    {
                        tmpLayer2 = 0;
                    }
                    switch (tmpChar)
                    {
                        case '0':
                            // '0' picks a random colour by the level's weights, while '1' to '5'
                            // are fixed colours; each ball gets its character's power-up ID.
                            tmpColorID = RandomColorBall();
                            gameMatrix[tmpCol, tmpRow].ChangeToBall(tmpCol, tmpRow, tmpColorID, tmpLayer1, tmpLayer2, PWRid[tmpColorID]);
                            break;
                        case '1':
                            gameMatrix[tmpCol, tmpRow].ChangeToBall(tmpCol, tmpRow, 1, tmpLayer1, tmpLayer2, PWRid[1]);
                            break;
                        case '2':
                            gameMatrix[tmpCol, tmpRow].ChangeToBall(tmpCol, tmpRow, 2, tmpLayer1, tmpLayer2, PWRid[2]);
                            break;
                        case '3':
                            gameMatrix[tmpCol, tmpRow].ChangeToBall(tmpCol, tmpRow, 3, tmpLayer1, tmpLayer2, PWRid[3]);
                            break;
                        case '4':
                            gameMatrix[tmpCol, tmpRow].ChangeToBall(tmpCol, tmpRow, 4, tmpLayer1, tmpLayer2, PWRid[4]);
                            break;
                        case '5':
                            gameMatrix[tmpCol, tmpRow].ChangeToBall(tmpCol, tmpRow, 5, tmpLayer1, tmpLayer2, PWRid[5]);
                            break;
                        case 'E':
                            gameMatrix[tmpCol, tmpRow].ChangeToEnvironment(tmpCol, tmpRow, levelStyle);
                            if (emptyCellMatrix[tmpCol, tmpRow] != null)
                            {
                                emptyCellMatrix[tmpCol, tmpRow].isEnvironment = true;
                            }
                            break;
                        // O, P and Q are obstacles of strength 3, 2 and 1; C, Y, X and W are
                        // crates of 3, 2, 1 and 0.
                        case 'O':
                            gameMatrix[tmpCol, tmpRow].ChangeToObstacle(tmpCol, tmpRow, levelStyle, 3, tmpLayer2);
                            break;
                        case 'P':
                            gameMatrix[tmpCol, tmpRow].ChangeToObstacle(tmpCol, tmpRow, levelStyle, 2, tmpLayer2);
                            break;
                        case 'Q':
                            gameMatrix[tmpCol, tmpRow].ChangeToObstacle(tmpCol, tmpRow, levelStyle, 1, tmpLayer2);
                            break;
                        case 'C':
                            gameMatrix[tmpCol, tmpRow].ChangeToCrate(tmpCol, tmpRow, 3, tmpLayer2);
                            break;
                        case 'Y':
                            gameMatrix[tmpCol, tmpRow].ChangeToCrate(tmpCol, tmpRow, 2, tmpLayer2);
                            break;
                        case 'X':
                            gameMatrix[tmpCol, tmpRow].ChangeToCrate(tmpCol, tmpRow, 1, tmpLayer2);
                            break;
                        case 'W':
                            gameMatrix[tmpCol, tmpRow].ChangeToCrate(tmpCol, tmpRow, 0, tmpLayer2);
                            break;
                        case 'G':
                            // Preset items count toward the RandomCell caps the same way as
                            // spawned ones.
                            gameMatrix[tmpCol, tmpRow].ChangeToGem(tmpCol, tmpRow, tmpLayer2);
                            numGem++;
                            break;
                        case 'K':
                            gameMatrix[tmpCol, tmpRow].ChangeToKey(tmpCol, tmpRow, tmpLayer2);
                            numKey++;
                            break;
                        case 'B':
                            gameMatrix[tmpCol, tmpRow].ChangeToBomb(tmpCol, tmpRow, tmpLayer2);
                            numBomb++;
                            break;
                        case 'Z':
                            gameMatrix[tmpCol, tmpRow].ChangeToZub(tmpCol, tmpRow, tmpLayer2);
                            numZub++;
                            break;
                        case 'M':
                            gameMatrix[tmpCol, tmpRow].ChangeToMob(tmpCol, tmpRow, tmpLayer2);
                            numMob++;
                            break;
                        case 'D':
                            gameMatrix[tmpCol, tmpRow].ChangeToDesease(tmpCol, tmpRow);
                            numDesease++;
                            break;
                        case 'V':
                            gameMatrix[tmpCol, tmpRow].ChangeToVolcano(tmpCol, tmpRow);
                            numVolcano++;
                            break;
                        default:
                            break;
                    }
                }
                if (emptyCellMatrix[tmpCol, tmpRow] != null)
                {
                    if (txtLevelData[8 + matrixRow + 2 * mainCellRow + row][col] == '1')
                    {
                        emptyCellMatrix[tmpCol, tmpRow].oilPresent = true;
                    }
                    else
                    {
                        emptyCellMatrix[tmpCol, tmpRow].oilPresent = false;
                    }
                }
            }
        }
        // Side slots: grid row r uses file line r + 3, with odd columns on even rows and even
        // columns on odd rows. A digit 1 to 4 places a side cell of that value; '0', larger digits
        // and letters leave the slot empty.
        for (int row = 0; row < matrixRow - 1; row++)
        {
            for (int col = 1 + row % 2; col < matrixCol - 1; col = col + 2)
            {
                tmpChar = txtLevelData[row + 3][col];
                if (!tmpChar.Equals('0') && byte.TryParse(tmpChar.ToString(), out tmpLayer1))
                {
                    if (tmpLayer1 < 5)
                    {
                        // Pops one of the side objects Start created for this level.
                        tmpCell = sideCellPool[sideCellPoolIndex];
                        sideCellPool[sideCellPoolIndex] = null;
                        sideCellPoolIndex--;
                        tmpCell.transform.localPosition = positionMatrix[col, row];
                        gameMatrix[col, row] = tmpCell.GetComponent<CellScript>();
                        gameMatrix[col, row].ChangeToSideCell(col, row, levelStyle, tmpLayer1);
                    }
                }
            }
        }
        // Shows the first enemy and its health, or an empty bar when the level has none.
        enemyCamScript.SpawnAtPosition(0);
        curentEnemy = 0;
        // Refreshes the character bars from current power while the theory arrays are zero.
        UpdateUITheory();
        if (numberOfEnemies > 0)
        {
            charInfo.InitialiseEnemyHealth(enemies[curentEnemy].health, enemies[curentEnemy].colorID);
        }
        else
        {
            charInfo.InitialiseEnemyHealth(0, 0);
        }
        numberOfMoves = goalMoves;
        charInfo.UpdateTurns(numberOfMoves);
        // Decorates environment cells, then computes the oil and field-border masks for every play
        // slot.
        ProcessEnvironment();
        ProcessField();
    }

    /// <summary>
    /// Picks a colour 1 to 5 with probability proportional to randomBall, by walking a random point
    /// in [0, total] through the weights. Example with weights 1, 1, 2, 0, 0 and a value of 0.6:
    /// 2.4 passes colours 1 and 2, leaving 0.4, and lands in colour 3. The final return covers
    /// rounding leftovers.
    /// </summary>
    public byte RandomColorBall()
    {
        tmpRnd = UnityEngine.Random.value * tmpBallTotal;
        for (rndColorID = 0; rndColorID < 5; rndColorID++)
        {
            if (tmpRnd < randomBall[rndColorID]) return (byte)(rndColorID + 1);
            tmpRnd -= randomBall[rndColorID];
        }
        return 5;
    }

    /// <summary>
    /// Recomputes two masks for each play slot, oilAround and playFieldAround, from oilPresent and
    /// isEnvironment, then asks each slot to redraw.
    /// </summary>
    void ProcessField()
    {       
        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                emptyCellMatrix[col, row].oilAround = 0;
                emptyCellMatrix[col, row].oldOilAround = 0;
            }
        }

        // Each oily slot adds a bit to each play neighbour, so oilAround reads 1 for oil above, 2
        // right, 4 below and 8 left; oil above and to the left gives 9. The edge checks skip
        // neighbours outside the 7 by 7 field, and ChainPop subtracts the same bits when oil is
        // cleaned.
        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                if (emptyCellMatrix[col, row].oilPresent)
                {
                    if (col != matrixCol - 3)
                    {
                        emptyCellMatrix[col + 2, row].oilAround = emptyCellMatrix[col + 2, row].oilAround + 8;
                    }
                    if (col != 2)
                    {
                        emptyCellMatrix[col - 2, row].oilAround = emptyCellMatrix[col - 2, row].oilAround + 2;
                    }
                    if (row != matrixRow - 3)
                    {
                        emptyCellMatrix[col, row + 2].oilAround = emptyCellMatrix[col, row + 2].oilAround + 1;
                    }
                    if (row != 0)
                    {
                        emptyCellMatrix[col, row - 2].oilAround = emptyCellMatrix[col, row - 2].oilAround + 4;
                    }
                }

                // Each non-environment slot sets bit i in the playFieldAround of the slot at
                // offset i, for its eight neighbours, so every slot learns which neighbours are
                // play field. Bits only accumulate here; ResetGame zeroes the masks before this
                // runs again.
                if (!emptyCellMatrix[col, row].isEnvironment)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        int temporaryX = col + 2 * areaBombX[i];
                        int temporaryY = row + 2 * areaBombY[i];
                        if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 1 && temporaryX < matrixCol - 1)
                        {
                            emptyCellMatrix[temporaryX, temporaryY].playFieldAround = emptyCellMatrix[temporaryX, temporaryY].playFieldAround + (1 << i);
                        }
                    }
                }
            }
        }

        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                if (emptyCellMatrix[col, row].oilPresent)
                {
                    emptyCellMatrix[col, row].UpdateOil();
                }
                emptyCellMatrix[col, row].UpdateField();
            }
        }
    }

    /// <summary>
    /// Grid slot of an environment cell, used by ProcessEnvironment's candidate list.
    /// </summary>
    struct EnvCell
    {
        public int x;
        public int y;

        public EnvCell(int _x, int _y)
        {
            x = _x;
            y = _y;
        }
    }

    /// <summary>
    /// Decorates environment cells in four greedy passes, then shrubs: big trees on 3 by 3 blocks,
    /// medium trees on 2 by 2 blocks, vertical hedges on 1 by 3 strips and horizontal hedges on 3
    /// by 1 strips. In each pass every remaining cell adds 1 to envAround of unused environment
    /// neighbours in the pass's pattern. One cell that received the full count is picked at random
    /// and decorated, its covered cells are marked envUsed, the list is compacted, and the pass
    /// repeats until nothing qualifies.
    /// </summary>
    void ProcessEnvironment()
    {
        // Candidate list over the whole grid, border slots included; n is its live length.
        EnvCell[] envCell = new EnvCell[2 * mainCellCol * mainCellRow];
        int n = 0;

        for (int row = 0; row < matrixRow; row = row + 2)
        {
            for (int col = 0; col < matrixCol; col = col + 2)
            {
                tmpCellScript = gameMatrix[col, row];
                if (tmpCellScript && tmpCellScript.isEnvironment)
                {
                    envCell[n] = new EnvCell(col, row);
                    n++;
                }
            }
        }
        bool proveri;

        do
        {
            proveri = false;
            for (int i = 0; i < n; i++)
            {
                // Uses the first eight offsets, so envAround reaches 8 only when all eight
                // surrounding slots are unused environment.
                for (int j = 0; j < 8; j++)
                {
                    int temporaryX = envCell[i].x + 2 * areaBombX[j];
                    int temporaryY = envCell[i].y + 2 * areaBombY[j];
                    if (temporaryY > -1 && temporaryY < matrixRow && temporaryX > -1 && temporaryX < matrixCol)
                    {
                        tmpCellScript = gameMatrix[temporaryX, temporaryY];
                        if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                        {
                            tmpCellScript.envAround = tmpCellScript.envAround + 1;
                        }
                    }
                }
            }

            EnvCell[] velikoDrvce = new EnvCell[n];
            int iVeliko = 0;
            for (int i = 0; i < n; i++)
            {
                tmpCellScript = gameMatrix[envCell[i].x, envCell[i].y];
                if (tmpCellScript.envAround == 8)
                {
                    velikoDrvce[iVeliko] = envCell[i];
                    iVeliko++;
                }
                // envAround is zeroed for every listed cell after reading; only listed cells can
                // have been incremented, so each round starts clean.
                tmpCellScript.envAround = 0;
            }

            if (iVeliko > 0)
            {
                proveri = true;

                EnvCell izabrano = velikoDrvce[UnityEngine.Random.Range(0, iVeliko)];

                gameMatrix[izabrano.x, izabrano.y].PutBigTree();
                // Marks the eight covered neighbours used; the compaction below removes every used
                // cell from the list.
                for (int k = 0; k < 8; k++)
                {
                    gameMatrix[izabrano.x + 2 * areaBombX[k], izabrano.y + 2 * areaBombY[k]].envUsed = true;
                }

                int iNov = 0;
                for (int i = 0; i < n; i++)
                {
                     if(!gameMatrix[envCell[i].x,envCell[i].y].envUsed)
                    {
                           envCell[iNov] = envCell[i];
                           iNov++;
                    }
                }
                n = iNov;
                // Fewer than 8 cells left cannot hold another big tree.
                if (n < 8)
                {
                    proveri = false;
                }
            }

        } while (proveri);


        do
        {
            proveri = false;
            // Each cell adds to the slots below, below-left and left of it. A cell therefore
            // reaches 3 when the slots to its right, above and above-right are all unused
            // environment, forming a 2 by 2 block with this cell at the lower left.
            for (int i = 0; i < n; i++)
            {
                int X = envCell[i].x;
                int Y = envCell[i].y;

                if (Y < matrixRow - 1)
                {
                    tmpCellScript = gameMatrix[X, Y + 2];
                    if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                    {
                        tmpCellScript.envAround = tmpCellScript.envAround + 1;
                    }
                    if (X > 1)
                    {
                        tmpCellScript = gameMatrix[X - 2, Y + 2];
                        if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                        {
                            tmpCellScript.envAround = tmpCellScript.envAround + 1;
                        }
                    }
                }
                if (X > 1)
                {
                    tmpCellScript = gameMatrix[X - 2, Y];
                    if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                    {
                        tmpCellScript.envAround = tmpCellScript.envAround + 1;
                    }
                }
            }

            EnvCell[] velikoDrvce = new EnvCell[n];
            int iVeliko = 0;
            for (int i = 0; i < n; i++)
            {
                tmpCellScript = gameMatrix[envCell[i].x, envCell[i].y];
                if (tmpCellScript.envAround == 3)
                {
                    velikoDrvce[iVeliko] = envCell[i];
                    iVeliko++;
                }
                tmpCellScript.envAround = 0;
            }

            if (iVeliko > 0)
            {
                proveri = true;

                EnvCell izabrano = velikoDrvce[UnityEngine.Random.Range(0, iVeliko)];

                gameMatrix[izabrano.x, izabrano.y].PutMedTree();
                // Marks the other three cells of the 2 by 2 block as used.
                gameMatrix[izabrano.x+2, izabrano.y].envUsed = true;
                gameMatrix[izabrano.x+2, izabrano.y - 2].envUsed = true;
                gameMatrix[izabrano.x, izabrano.y-2].envUsed = true;
                
                int iNov = 0;
                for (int i = 0; i < n; i++)
                {
                    if (!gameMatrix[envCell[i].x, envCell[i].y].envUsed)
                    {
                        envCell[iNov] = envCell[i];
                        iNov++;
                    }
                }
                n = iNov;
                // Fewer than 3 cells left cannot form another 2 by 2 block.
                if (n < 3)
                {
                    proveri = false;
                }
            }

        } while (proveri);


        do
        {
            proveri = false;
            // A cell reaches 2 when the slots directly above and below it are unused environment.
            for (int i = 0; i < n; i++)
            {
                int X = envCell[i].x;
                int Y = envCell[i].y;

                if (Y < matrixRow - 1)
                {
                    tmpCellScript = gameMatrix[X, Y + 2];
                    if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                    {
                        tmpCellScript.envAround = tmpCellScript.envAround + 1;
                    }
                }
                if (Y > 1)
                {
                    tmpCellScript = gameMatrix[X, Y - 2];
                    if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                    {
                        tmpCellScript.envAround = tmpCellScript.envAround + 1;
                    }
                }
            }

            EnvCell[] velikoDrvce = new EnvCell[n];
            int iVeliko = 0;
            for (int i = 0; i < n; i++)
            {
                tmpCellScript = gameMatrix[envCell[i].x, envCell[i].y];
                if (tmpCellScript.envAround == 2)
                {
                    velikoDrvce[iVeliko] = envCell[i];
                    iVeliko++;
                }
                tmpCellScript.envAround = 0;
            }

            if (iVeliko > 0)
            {
                proveri = true;

                EnvCell izabrano = velikoDrvce[UnityEngine.Random.Range(0, iVeliko)];

                gameMatrix[izabrano.x, izabrano.y].PutVertHedge();
                
                gameMatrix[izabrano.x, izabrano.y+2].envUsed = true;
                gameMatrix[izabrano.x, izabrano.y - 2].envUsed = true;
                int iNov = 0;
                for (int i = 0; i < n; i++)
                {
                    if (!gameMatrix[envCell[i].x, envCell[i].y].envUsed)
                    {
                        envCell[iNov] = envCell[i];
                        iNov++;
                    }
                }
                n = iNov;
            }
        } while (proveri);

        do
        {
            proveri = false;
            // A cell reaches 2 when the slots directly to its left and right are unused
            // environment.
            for (int i = 0; i < n; i++)
            {
                int X = envCell[i].x;
                int Y = envCell[i].y;

                if (X < matrixCol - 1)
                {
                    tmpCellScript = gameMatrix[X + 2, Y];
                    if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                    {
                        tmpCellScript.envAround = tmpCellScript.envAround + 1;
                    }
                }
                if (X > 1)
                {
                    tmpCellScript = gameMatrix[X - 2, Y];
                    if (tmpCellScript && tmpCellScript.isEnvironment && !tmpCellScript.envUsed)
                    {
                        tmpCellScript.envAround = tmpCellScript.envAround + 1;
                    }
                }
            }

            EnvCell[] velikoDrvce = new EnvCell[n];
            int iVeliko = 0;
            for (int i = 0; i < n; i++)
            {
                tmpCellScript = gameMatrix[envCell[i].x, envCell[i].y];
                if (tmpCellScript.envAround == 2)
                {
                    velikoDrvce[iVeliko] = envCell[i];
                    iVeliko++;
                }
                tmpCellScript.envAround = 0;
            }

            if (iVeliko > 0)
            {
                proveri = true;
                EnvCell izabrano = velikoDrvce[UnityEngine.Random.Range(0, iVeliko)];
                gameMatrix[izabrano.x, izabrano.y].PutHorHedge();

                gameMatrix[izabrano.x+2, izabrano.y].envUsed = true;
                gameMatrix[izabrano.x-2, izabrano.y].envUsed = true;
                int iNov = 0;
                for (int i = 0; i < n; i++)
                {
                    if (!gameMatrix[envCell[i].x, envCell[i].y].envUsed)
                    {
                        envCell[iNov] = envCell[i];
                        iNov++;
                    }
                }
                n = iNov;
            }
        } while (proveri);


        // Every cell no pass claimed gets a shrub.
        for (int i = 0; i < n; i++)
        {
            EnvCell izabrano = envCell[i];
            gameMatrix[izabrano.x, izabrano.y].PutShrub();
        }
    }

    delegate void GamePlayPhase();
    /// <summary>
    /// Runs the current phase once per frame after caching deltaTime; all per-frame game logic
    /// lives in the phase methods.
    /// </summary>
    void Update()
    {
        dT = Time.deltaTime;
        gamePlayPhase();
    }

    /// <summary>
    /// Like RandomColorBall, but over nine outcomes: 1 to 5 are ball colours, 6 gem, 7 key, 8 bomb,
    /// 9 zub. Items at their cap get weight 0 and are left out of the total. Example: ball total
    /// 10, gem weight 2 below its cap, others capped; a draw of 0.9 gives 10.8, passes the colours
    /// with 0.8 left and returns 6.
    /// </summary>
    public byte RandomCell()
    {
        float tmpTotal = tmpBallTotal;
        if (numGem < maxGem)
        {
            randomAll[5] = rndGem;
            tmpTotal = tmpTotal + rndGem;
        }
        else
        {
            randomAll[5] = 0;
        }

        if (numKey < maxKey)
        {
            randomAll[6] = rndKey;
            tmpTotal = tmpTotal + rndKey;
        }
        else
        {
            randomAll[6] = 0;
        }

        if (numBomb < maxBomb)
        {
            randomAll[7] = rndBomb;
            tmpTotal = tmpTotal + rndBomb;
        }
        else
        {
            randomAll[7] = 0;
        }

        if (numZub < maxZub)
        {
            randomAll[8] = rndZub;
            tmpTotal = tmpTotal + rndZub;
        }
        else
        {
            randomAll[8] = 0;
        }

        tmpRnd = UnityEngine.Random.value * tmpTotal;
        for (rndColorID = 0; rndColorID < 9; rndColorID++)
        {
            if (tmpRnd < randomAll[rndColorID]) return (byte)(rndColorID + 1);
            tmpRnd -= randomAll[rndColorID];
        }
        return 9;
    }

    /// <summary>
    /// Starts one step of falling for every play slot that can be refilled, scanning from the
    /// bottom row up and right to left. A cell moves at most one step (two grid rows) per call.
    /// PhaseNewBalls animates the moves and calls this again until a call starts none. isFound
    /// marks slots already served in this call, and isMoving marks slots receiving a cell.
    /// </summary>
    void CellsFalling()
    {
        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                emptyCellMatrix[col, row].isFound = false;
                emptyCellMatrix[col, row].isMoving = false;
            }
        }
        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                shouldSearch = false;
                // Skips an empty slot whose lower neighbour is also empty, open (no side cell
                // between) and already served. The column above has already been moved down for
                // the slot below, so this slot waits for a later call.
                if (gameMatrix[col, row] == null)
                {
                    shouldSearch = true;
                    if (row < matrixRow - 3)
                    {
                        if (gameMatrix[col, row + 1] == null && gameMatrix[col, row + 2] == null && emptyCellMatrix[col, row + 2].isFound)
                        {
                            emptyCellMatrix[col, row].isFound = true;
                            shouldSearch = false;
                        }
                    }
                }
                // Walks up the column one grid row at a time, so side-cell slots are checked too.
                // The first non-null slot is either a movable cell, which moves one step down, or
                // a blocker such as a side cell or fixed cell.
                if (shouldSearch)
                {
                    tmpRow = row;
                    while (tmpRow > -1)
                    {
                        if (gameMatrix[col, tmpRow] != null)
                        {
                            if (gameMatrix[col, tmpRow].isMovable)
                            {
                                gameMatrix[col, tmpRow].Padaj(positionMatrix[col, tmpRow], positionMatrix[col, tmpRow + 2], dT * fallingSpeed);
                                gameMatrix[col, tmpRow + 2] = gameMatrix[col, tmpRow];
                                gameMatrix[col, tmpRow] = null;

                                cellsThatMove[cellsMoving] = new MovingCells(col, tmpRow + 2, dT * fallingSpeed);
                                cellsMoving++;
                                shouldSearch = false;
                                emptyCellMatrix[col, tmpRow + 2].isMoving = true;
                                emptyCellMatrix[col, row].isFound = true;
                            }
                            break;
                        }
                        else if (tmpRow == 0)
                        {
                            gameMatrix[col, 0] = mainCellPool[mainCellPoolIndex].GetComponent<CellScript>();
                            mainCellPool[mainCellPoolIndex] = null;
                            mainCellPoolIndex--;
                            tmpColorID = RandomCell();
                            // RandomCell values 1 to 5 are balls, flagged isNew for
                            // PhaseCharacterPowerUp; 6 to 9 are items whose board counts feed the
                            // caps.
                            if (tmpColorID < 6)
                            {
                                gameMatrix[col, 0].ChangeToBall(col, 0, tmpColorID, 0, 0, PWRid[tmpColorID]);
                                gameMatrix[col, 0].isNew = true;
                            }
                            else
                            {
                                if(tmpColorID == 6)
                                {
                                    gameMatrix[col, 0].ChangeToGem(col, 0, 0);
                                    numGem++;
                                }
                                else if (tmpColorID == 7)
                                {
                                    gameMatrix[col, 0].ChangeToKey(col, 0, 0);
                                    numKey++;
                                }
                                else if (tmpColorID == 8)
                                {
                                    gameMatrix[col, 0].ChangeToBomb(col, 0, 0);
                                    numBomb++;
                                }
                                else
                                {
                                    gameMatrix[col, 0].ChangeToZub(col, 0, 0);
                                    numZub++;
                                }
                            }
                            
                            gameMatrix[col, 0].Padaj(positionMatrix[col, 0] + Vector3.up * cellDistance, positionMatrix[col, 0], dT * fallingSpeed);
                            cellsThatMove[cellsMoving] = new MovingCells(col, 0, dT * fallingSpeed);
                            cellsMoving++;
                            shouldSearch = false;
                            emptyCellMatrix[col, 0].isMoving = true;
                            emptyCellMatrix[col, row].isFound = true;
                        }
                        tmpRow--;
                    }
                    // With the column blocked above, a cell slides in diagonally from the upper
                    // left or upper right. The left source also needs the left slot occupied and
                    // not receiving a cell. Either source must be movable, not already moving in
                    // this call, and reachable past side cells (CellsAreVisible).
                    if(shouldSearch)
                    {
                        if (col > 2 && gameMatrix[col - 2, row] != null && !emptyCellMatrix[col - 2, row].isMoving
                            && gameMatrix[col - 2, row - 2] != null && gameMatrix[col - 2, row - 2].isMovable && !emptyCellMatrix[col - 2, row - 2].isMoving
                            && CellsAreVisible(col, row, col - 2, row - 2))
                        {
                            gameMatrix[col - 2, row - 2].Padaj(positionMatrix[col - 2, row - 2], positionMatrix[col, row], dT * fallingSpeed);
                            gameMatrix[col, row] = gameMatrix[col - 2, row - 2];
                            gameMatrix[col - 2, row - 2] = null;
                            cellsThatMove[cellsMoving] = new MovingCells(col, row, dT * fallingSpeed);
                            cellsMoving++;
                            shouldSearch = false;
                            emptyCellMatrix[col, row].isMoving = true;
                            emptyCellMatrix[col, row].isFound = true;
                        }
                        else if (col < matrixCol - 3 && gameMatrix[col + 2, row - 2] != null && gameMatrix[col + 2, row - 2].isMovable && !emptyCellMatrix[col + 2, row - 2].isMoving
                            && CellsAreVisible(col, row, col + 2, row - 2))
                        {
                            gameMatrix[col + 2, row - 2].Padaj(positionMatrix[col + 2, row - 2], positionMatrix[col, row], dT * fallingSpeed);
                            gameMatrix[col, row] = gameMatrix[col + 2, row - 2];
                            gameMatrix[col + 2, row - 2] = null;
                            cellsThatMove[cellsMoving] = new MovingCells(col, row, dT * fallingSpeed);
                            cellsMoving++;
                            shouldSearch = false;
                            emptyCellMatrix[col, row].isMoving = true;
                            emptyCellMatrix[col, row].isFound = true;
                        }
                    }
                }
            }
        }
        // Cells that finished a move in PhaseNewBalls play their landing effect only if this call
        // did not set them moving again.
        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                if (emptyCellMatrix[col, row].shouldWobble)
                {
                    if (!emptyCellMatrix[col, row].isMoving && gameMatrix[col, row] != null)
                    {             
                        gameMatrix[col, row].Fallen();
                    }
                    emptyCellMatrix[col, row].shouldWobble = false;
                }
            }
        }
    }

    /// <summary>
    /// True when two main slots are at most one cell apart (grid distance below 3) with no side
    /// cell between. Straight neighbours need the midpoint side slot empty. Diagonals need one of
    /// two L-shaped routes clear: (midCol, row1) then (col2, midRow), or (col1, midRow) then
    /// (midCol, row2). Example: (4, 4) to (6, 6) checks (5, 4) with (6, 5), or (4, 5) with (5, 6).
    /// </summary>
    bool CellsAreVisible(int col1, int row1, int col2, int row2)
    {
        if (Mathf.Abs(col1-col2)<3 && Mathf.Abs(row1-row2)<3)
        { 
            if(col1==col2)
            {
                if(gameMatrix[col1,(row1+row2)/2]==null)
                {
                    return true;
                }
            }
            else if (row1 == row2)
            {
                if (gameMatrix[(col1+col2)/2,row1] == null)
                {
                    return true;
                }
            }
            else
            {
                if (gameMatrix[col1, (row1 + row2) / 2]!=null)
                {
                    if (gameMatrix[col2, (row1 + row2) / 2] == null && gameMatrix[(col1+col2)/2, row1] == null)
                    {
                        return true;
                    }
                }
                else if(gameMatrix[(col1 + col2) / 2, row2] != null)
                {
                    if (gameMatrix[col2, (row1 + row2) / 2] == null && gameMatrix[(col1 + col2) / 2, row1] == null)
                    {
                        return true;
                    }   
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// With doIt, tells every non-environment cell the chain colour and switches every play slot's
    /// touch detection from the box trigger to the circle trigger. Without it, passes 10 instead
    /// and restores the box triggers. The converter code calls it off then on to re-apply the
    /// gray-out after recolouring cells.
    /// </summary>
    void GrayOutOther(byte color, bool doIt)
    {
        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                tmpCellScript = gameMatrix[col, row];
                if (tmpCellScript != null && !tmpCellScript.isEnvironment)
                {
                    if (doIt)
                    {
                        tmpCellScript.ChosenColor(color);
                    }
                    else
                    {
                        tmpCellScript.ChosenColor(10);
                    }
                }
                if (doIt)
                {
                    emptyCellMatrix[col, row].touchBoxTriger.enabled = false;
                    emptyCellMatrix[col, row].touchCircleTriger.enabled = true;
                }
                else
                {
                    emptyCellMatrix[col, row].touchBoxTriger.enabled = true;
                    emptyCellMatrix[col, row].touchCircleTriger.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Appends a slot to the chain and updates everything that previews the move: theory damage and
    /// power, neighbour highlights, converter recolouring and bomb markers. The caller has already
    /// checked colour, adjacency and inChain, and has called AddedToChain.
    /// </summary>
    void AddToChain(int col, int row)
    {
        chainIndex++;
        chainCells[chainIndex] = new Chain(col, row);
        // Grabbed cells join the chain but add no theory and no highlights.
        if (!gameMatrix[col, row].isGrabbed)
        {
            dmgTheory[chainColor] += charDmg[chainColor];
            PWRtheory[chainColor]++;
            // The current enemy ignores damage of its own colour, so warning particles are shown
            // at the cell.
            if (curentEnemy < numberOfEnemies && enemies[curentEnemy].colorID == chainColor)
            {
                GenerateParticles(gameMatrix[col, row].particleHolder.position, immuneWarningParticles);
            }
            // For each orthogonal direction with no side cell between, the cell one step away has
            // chainPassing raised and, on the first pass, is highlighted if a pop affects it.
            // Otherwise the blocking side cell is counted and highlighted instead. chainPassing
            // lets RemoveFromChain drop a highlight only when the last adjacent chain cell leaves.
            for (int i = 0; i < 4; i++)
            {
                int temporaryX = col + 2 * areaBombX[i];
                int temporaryY = row + 2 * areaBombY[i];
                if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > -1 && temporaryX < matrixCol)
                {
                    if (CellsAreVisible(col, row, temporaryX, temporaryY))
                    {
                        tmpCellScript = gameMatrix[temporaryX, temporaryY];
                        if (tmpCellScript != null)
                        {
                            tmpCellScript.chainPassing++;
                            if (tmpCellScript.isGem || tmpCellScript.isKey)
                            {
                                if (tmpCellScript.chainPassing == 1)
                                {
                                    tmpCellScript.HighlightSprite(true);
                                }
                            }
                            else if (tmpCellScript.obstacle > 0 || tmpCellScript.isDesease || tmpCellScript.isVolcano || tmpCellScript.isMob || tmpCellScript.isZub||tmpCellScript.crate>0)
                            {
                                if (tmpCellScript.chainPassing == 1)
                                {
                                    tmpCellScript.HighlightOther(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        temporaryX = col + areaBombX[i];
                        temporaryY = row + areaBombY[i];
                        tmpCellScript = gameMatrix[temporaryX, temporaryY];
                        if (tmpCellScript != null)
                        {
                            tmpCellScript.chainPassing++;
                            if (tmpCellScript.chainPassing == 1)
                            {
                                tmpCellScript.HighlightSideCell(true);
                            }
                        }
                    }
                }
            }
        }
        // Converter power-up (ID 1): recolours changeable cells of other colours within (level /
        // levelsPerConverter) + 2 offset groups. For example, level 4 gives 3 groups, the 12
        // nearest offsets. The gray-out is then re-applied to the new colours on the board.
        if (PWRid[chainColor] == 1)
        {
            if (gameMatrix[col, row].isPowerUp)
            {
                int maxI = charLvl[chainColor];
                int indexCounter = 0;

                for (int j = 0; j < ((maxI / levelsPerConverter) + 2); j++)
                {
                    for (int i = 0; i < areaBombLookUP[j]; i++)
                    {
                        int temporaryX = col + 2 * areaBombX[indexCounter];
                        int temporaryY = row + 2 * areaBombY[indexCounter];
                        indexCounter++;
                        if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 1 && temporaryX < matrixCol - 1 && gameMatrix[temporaryX, temporaryY] != null && gameMatrix[temporaryX, temporaryY].isChangeable && gameMatrix[temporaryX, temporaryY].colorID != chainColor)
                        {
                            gameMatrix[temporaryX, temporaryY].ConvertToColor(chainColor, col, row);
                        }
                    }
                }
                GrayOutOther(chainColor, false);
                GrayOutOther(chainColor, true);
            }
        }
        else if (PWRid[chainColor] > 1 && PWRid[chainColor] < 5)
        {
            if (gameMatrix[col, row].isPowerUp)
            {
                chainCells[chainIndex].hasBomb = true;
                TurnOnBombMarkers();
            }
            if (chainIndex > 0)
            {
                if (chainCells[chainIndex - 1].hasBomb && gameMatrix[chainCells[chainIndex].x, chainCells[chainIndex].y].isChangeable)
                {
                    chainCells[chainIndex].hasBomb = true;
                    gameMatrix[chainCells[chainIndex - 1].x, chainCells[chainIndex - 1].y].ChangeToPowerUP(false);
                    gameMatrix[chainCells[chainIndex].x, chainCells[chainIndex].y].ChangeToPowerUP(true);
                    TurnOnBombMarkers();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the preview from scratch. It clears the preview, adds one cell's worth of power and
    /// damage for each chain cell, then runs every power-up in the chain through ProcessBomb in
    /// preview mode, which marks target slots and adds the damage of cells the blast would reach.
    /// </summary>
    void TurnOnBombMarkers()
    {
        ResetBombMarkers();
        for (int i = 0; i < chainIndex + 1; i++)
        {
            PWRtheory[chainColor]++;
            dmgTheory[chainColor] += charDmg[chainColor];
            tmpCellScript = gameMatrix[chainCells[i].x, chainCells[i].y];
            if (tmpCellScript.isPowerUp)
            {
                tmpCellScript.bombsAffect = tmpCellScript.bombsAffect + 1;
                ProcessBomb(chainCells[i].x, chainCells[i].y, false, 0);
            }
        }
    }

    /// <summary>
    /// Zeroes the theory arrays, hides every bomb marker and calls PrepareForBombs on each cell. A
    /// power-up whose ID no longer matches its colour's character, as after ProcessBomb turned a
    /// line bomb, is set back. Each preview or real explosion therefore starts from the true board.
    /// </summary>
    void ResetBombMarkers()
    {
        for (int n = 1; n < 6; n++)
        {
            PWRtheory[n] = 0;
            dmgTheory[n] = 0;
        }
        for (int row = matrixRow - 3; row > -1; row = row - 2)
        {
            for (int col = matrixCol - 3; col > 1; col = col - 2)
            {
                emptyCellMatrix[col, row].bombMarker.enabled = false;
                tmpCellScript = gameMatrix[col, row];
                if (tmpCellScript != null)
                {
                    tmpCellScript.PrepareForBombs();
                    if (tmpCellScript.isPowerUp && tmpCellScript.powerUpID != PWRid[tmpCellScript.colorID])
                    {
                        tmpCellScript.ChangeToPowerUP(PWRid[tmpCellScript.colorID], true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Applies one bomb at (col, row). With explode false it only previews, marking target slots
    /// and adding theory. With explode true it schedules an explosion event per target, timed from
    /// counter, each step outward adding attackBombTime. A hit cell raises bombsAffect; exactly at
    /// bombsNeeded, a bomb power-up or field bomb there is processed too, so each cell triggers
    /// once and the recursion ends.
    /// </summary>
    void ProcessBomb(int col, int row, bool explode, float counter)
    {
        dmgTheory[gameMatrix[col, row].colorID] += charDmg[gameMatrix[col, row].colorID];
        gameMatrix[col, row].allreadyProcessed = true;
        if (!explode)
        {
            emptyCellMatrix[col, row].bombMarker.enabled = true;
        }
        counter += attackBombTime;
        // ID 2 fires along the row and ID 3 along the column, in both directions. Reach is 2 +
        // level / levelsPerBombLevel cells each way, so level 0 reaches 2 and level 6 reaches 4.
        // Environment slots are skipped but do not stop the line.
        if (gameMatrix[col, row].powerUpID == 2)
        {
            for (int tmpN = 1; tmpN < 3 + charLvl[gameMatrix[col, row].colorID] / levelsPerBombLevel; tmpN++)
            {
                int tmpInt = col - 2 * tmpN;
                if (tmpInt > 1 && !emptyCellMatrix[tmpInt, row].isEnvironment)
                {
                    if (!explode)
                    {
                        emptyCellMatrix[tmpInt, row].bombMarker.enabled = true;
                    }
                    else
                    {
                        counters[eventNumber] = new EventPlanner(tmpInt, row, counter, true);
                        eventNumber++;
                    }
                    var cell = gameMatrix[tmpInt, row];
                    if (cell != null)
                    {

                        cell.bombsAffect = cell.bombsAffect + 1;
                        if (cell.bombsNeeded == cell.bombsAffect)
                        {
                            // A horizontal bomb set off by this line is turned vertical before
                            // being processed, so chained line bombs alternate direction; area
                            // bombs are processed unchanged.
                            if (cell.isPowerUp && cell.powerUpID > 1 && cell.powerUpID < 5)
                            {
                                if (cell.powerUpID == 2)
                                {
                                    cell.ChangeToPowerUP(3, true);
                                }
                                
                                ProcessBomb(tmpInt, row, explode, counter);
                            }
                            if (cell.isBomb)
                            {
                                ProcessBomb(tmpInt, row, explode, counter);
                            }
                            // Preview only: a coloured cell not already in the chain adds its own
                            // colour's damage and power.
                            if (!explode && !cell.inChain && cell.colorID > 0)
                            {
                                dmgTheory[cell.colorID] += charDmg[cell.colorID];
                                PWRtheory[cell.colorID]++;
                            }
                        }
                    }
                }
                tmpInt = col + 2 * tmpN;
                if (tmpInt < matrixCol - 1 && !emptyCellMatrix[tmpInt, row].isEnvironment)
                {
                    if (!explode)
                    {
                        emptyCellMatrix[tmpInt, row].bombMarker.enabled = true;
                    }
                    else
                    {
                        counters[eventNumber] = new EventPlanner(tmpInt, row, counter, true);
                        eventNumber++;
                    }
                    var cell = gameMatrix[tmpInt, row];
                    if (cell != null)
                    {
                        cell.bombsAffect = cell.bombsAffect + 1;
                        if (cell.bombsNeeded == cell.bombsAffect)
                        {
                            if (cell.isPowerUp && cell.powerUpID > 1 && cell.powerUpID < 5)
                            {
                                if (cell.powerUpID == 2)
                                {
                                    cell.ChangeToPowerUP(3, true);
                                }

                                ProcessBomb(tmpInt, row, explode, counter);
                            }
                            if (cell.isBomb)
                            {
                                ProcessBomb(tmpInt, row, explode, counter);
                            }
                            if (!explode && !cell.inChain && cell.colorID > 0)
                            {
                                dmgTheory[cell.colorID] += charDmg[cell.colorID];
                                PWRtheory[cell.colorID]++;
                            }
                        }
                    }
                }
                counter += attackBombTime;
            }
        }
        else if (gameMatrix[col, row].powerUpID == 3)
        {
            for (int tmpN = 1; tmpN < 3 + charLvl[gameMatrix[col, row].colorID] / levelsPerBombLevel; tmpN++)
            {
                int tmpInt = row - 2 * tmpN;
                if (tmpInt > -1 && !emptyCellMatrix[col, tmpInt].isEnvironment)
                {
                    if (!explode)
                    {
                        emptyCellMatrix[col, tmpInt].bombMarker.enabled = true;
                    }
                    else
                    {
                        counters[eventNumber] = new EventPlanner(col, tmpInt, counter, true);
                        eventNumber++;
                    }
                    var cell = gameMatrix[col, tmpInt];
                    if (cell != null)
                    {
                        cell.bombsAffect = cell.bombsAffect + 1;
                        if (cell.bombsNeeded == cell.bombsAffect)
                        {
                            // A vertical bomb set off by this column is turned horizontal before
                            // being processed.
                            if (cell.isPowerUp && cell.powerUpID > 1 && cell.powerUpID < 5)
                            {
                                if (cell.powerUpID == 3)
                                {
                                    cell.ChangeToPowerUP(2, true);
                                }

                                ProcessBomb(col, tmpInt, explode, counter);
                            }
                            if (cell.isBomb)
                            {
                                ProcessBomb(col, tmpInt, explode, counter);
                            }
                            if (!explode && !cell.inChain && cell.colorID > 0)
                            {
                                dmgTheory[cell.colorID] += charDmg[cell.colorID];
                                PWRtheory[cell.colorID]++;
                            }
                        }
                    }
                }
                tmpInt = row + 2 * tmpN;
                if (tmpInt < matrixRow - 1 && !emptyCellMatrix[col, tmpInt].isEnvironment)
                {
                    if (!explode)
                    {
                        emptyCellMatrix[col, tmpInt].bombMarker.enabled = true;
                    }
                    else
                    {
                        counters[eventNumber] = new EventPlanner(col, tmpInt, counter, true);
                        eventNumber++;
                    }
                    var cell = gameMatrix[col, tmpInt];
                    if (cell != null)
                    {
                        cell.bombsAffect = cell.bombsAffect + 1;
                        if (cell.bombsNeeded == cell.bombsAffect)
                        {
                            if (cell.isPowerUp && cell.powerUpID > 1 && cell.powerUpID < 5)
                            {
                                if (cell.powerUpID == 3)
                                {
                                    cell.ChangeToPowerUP(2, true);
                                }

                                ProcessBomb(col, tmpInt, explode, counter);
                            }
                            if (cell.isBomb)
                            {
                                ProcessBomb(col, tmpInt, explode, counter);
                            }
                            if (!explode && !cell.inChain && cell.colorID > 0)
                            {
                                dmgTheory[cell.colorID] += charDmg[cell.colorID];
                                PWRtheory[cell.colorID]++;
                            }
                        }
                    }
                }
                counter += attackBombTime;
            }
        }
        else
        {
            // Any other bomb (area power-up or field bomb) covers (level / levelsPerBombLevel) + 1
            // offset groups: level 0 hits the 4 orthogonals and level 3 the 8 neighbours. A field
            // bomb uses 15 * levelsPerBombLevel, giving all 16 groups of the table.
            int maxI = charLvl[gameMatrix[col, row].colorID];
            if (gameMatrix[col, row].isBomb)
            {
                maxI = 15 * levelsPerBombLevel;
            }
            int indexCounter = 0;

            for (int j = 0; j < ((maxI / levelsPerBombLevel) + 1); j++)
            {
                for (int i = 0; i < areaBombLookUP[j]; i++)
                {
                    int temporaryX = col + 2 * areaBombX[indexCounter];
                    int temporaryY = row + 2 * areaBombY[indexCounter];
                    indexCounter++;
                    if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 1 && temporaryX < matrixCol - 1 && !emptyCellMatrix[temporaryX, temporaryY].isEnvironment)
                    {
                        if (!explode)
                        {
                            emptyCellMatrix[temporaryX, temporaryY].bombMarker.enabled = true;
                        }
                        else
                        {
                            counters[eventNumber] = new EventPlanner(temporaryX, temporaryY, counter, true);
                            eventNumber++;
                        }
                        var cell = gameMatrix[temporaryX, temporaryY];
                        if (cell != null)
                        {
                            cell.bombsAffect = cell.bombsAffect + 1;
                            if (cell.bombsNeeded == cell.bombsAffect)
                            {
                                if (cell.isPowerUp && cell.powerUpID > 1 && cell.powerUpID < 5)
                                {
                                    ProcessBomb(temporaryX, temporaryY, explode, counter);
                                }
                                if (cell.isBomb)
                                {
                                    ProcessBomb(temporaryX, temporaryY, explode, counter);
                                }
                                if (!explode && !cell.inChain && cell.colorID > 0)
                                {
                                    dmgTheory[cell.colorID] += charDmg[cell.colorID];
                                    PWRtheory[cell.colorID]++;
                                }
                            }
                        }
                    }
                }
                counter += attackBombTime;
            }
        }
    }

    /// <summary>
    /// Removes the last chain cell and undoes what AddToChain did for it: theory, neighbour
    /// highlights (dropped when chainPassing reaches 0), converted cells around a converter, and
    /// the bomb's place at the chain end. Every branch decrements chainIndex exactly once. The bomb
    /// branch recomputes markers after the decrement, so the removed cell is no longer counted.
    /// </summary>
    void RemoveFromChain()
    {
        int col = chainCells[chainIndex].x;
        int row = chainCells[chainIndex].y;
        gameMatrix[col, row].RemovedFromChain();
        if (!gameMatrix[col, row].isGrabbed)
        {
            dmgTheory[chainColor] -= charDmg[chainColor];
            PWRtheory[chainColor]--;
            for (int i = 0; i < 4; i++)
            {
                int temporaryX = col + 2 * areaBombX[i];
                int temporaryY = row + 2 * areaBombY[i];
                if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > -1 && temporaryX < matrixCol)
                {
                    if (CellsAreVisible(col, row, temporaryX, temporaryY))
                    {
                        tmpCellScript = gameMatrix[temporaryX, temporaryY];
                        if (tmpCellScript != null)
                        {
                            tmpCellScript.chainPassing--;
                            if (tmpCellScript.isGem || tmpCellScript.isKey)
                            {
                                if (tmpCellScript.chainPassing == 0)
                                {
                                    tmpCellScript.HighlightSprite(false);
                                }
                            }
                            else if (tmpCellScript.obstacle > 0 || tmpCellScript.isDesease || tmpCellScript.isVolcano || tmpCellScript.isMob || tmpCellScript.isZub || tmpCellScript.crate > 0)
                            {
                                if (tmpCellScript.chainPassing == 0)
                                {
                                    tmpCellScript.HighlightOther(false);
                                }
                            }
                        }
                    }
                    else
                    {
                        temporaryX = col + areaBombX[i];
                        temporaryY = row + areaBombY[i];
                        tmpCellScript = gameMatrix[temporaryX, temporaryY];
                        if (tmpCellScript != null)
                        {
                            tmpCellScript.chainPassing--;
                            if (tmpCellScript.chainPassing == 0)
                            {
                                tmpCellScript.HighlightSideCell(false);
                            }
                        }
                    }
                }
            }
        }
        if (PWRid[chainColor] == 1)
        {
            if (gameMatrix[col, row].isPowerUp)
            {
                int maxI = charLvl[chainColor];
                int indexCounter = 0;
                for (int j = 0; j < ((maxI / levelsPerConverter) + 2); j++)
                {
                    for (int i = 0; i < areaBombLookUP[j]; i++)
                    {
                        int temporaryX = col + 2 * areaBombX[indexCounter];
                        int temporaryY = row + 2 * areaBombY[indexCounter];
                        indexCounter++;
                        if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 1 && temporaryX < matrixCol - 1 && gameMatrix[temporaryX, temporaryY] != null && gameMatrix[temporaryX, temporaryY].isConverted)
                        {
                            gameMatrix[temporaryX, temporaryY].ConvertBack(col, row);
                        }
                    }
                }
                GrayOutOther(chainColor, false);
                GrayOutOther(chainColor, true);
            }
            chainIndex--;
        }
        else if (PWRid[chainColor] > 1 && PWRid[chainColor] < 5)
        {
            // When the cell before holds the bomb, the power-up visual goes back to it.
            if (chainIndex > 0)
            {
                if (chainCells[chainIndex - 1].hasBomb && gameMatrix[chainCells[chainIndex - 1].x, chainCells[chainIndex - 1].y].isChangeable)
                {
                    gameMatrix[col, row].ChangeToPowerUP(false);
                    gameMatrix[chainCells[chainIndex - 1].x, chainCells[chainIndex - 1].y].ChangeToPowerUP(true);
                    chainCells[chainIndex].hasBomb = false;
                }
            }
            chainIndex--;
            TurnOnBombMarkers();
        }
        else
        {
            chainIndex--;
        }
    }

    /// <summary>
    /// Draws the link with three vertices per gap between consecutive chain cells: at 10% and 90%
    /// of the way, and at the next cell. A 3-cell chain (chainIndex 2) uses 6 vertices, and the
    /// texture tiles 3 * chainIndex - 1 times along the line.
    /// </summary>
    void UpdateChainVisual()
    {
        if (chainIndex > -1)
        {
            float tmpLinkWidth = 0.3f * chainBonus;
            chainLink.SetVertexCount(chainIndex * 3);
            for (int i = 0; i < chainIndex; i++)
            {
                chainLink.SetPosition(3 * i, Vector3.Lerp(positionMatrix[chainCells[i].x, chainCells[i].y], positionMatrix[chainCells[i + 1].x, chainCells[i + 1].y], 0.1f));
                chainLink.SetPosition(3 * i + 1, Vector3.Lerp(positionMatrix[chainCells[i].x, chainCells[i].y], positionMatrix[chainCells[i + 1].x, chainCells[i + 1].y], 0.9f));
                chainLink.SetPosition(3 * i + 2, positionMatrix[chainCells[i + 1].x, chainCells[i + 1].y]);
            }
            chainLink.SetWidth(tmpLinkWidth, tmpLinkWidth);
            chainLinkMaterial.mainTextureScale = new Vector2(chainIndex * 3 - 1, 0.125f);

            if (playPhase == 9) // Player input
            {
                // Uses the same length tiers as chainBonus: up to 5 cells, 6 to 9, 10 to 14, then
                // longer. Outside input the link keeps its colour and only shortens.
                if (chainIndex < 5)
                {
                    chainLink.SetColors(chainLinkColors[0], chainLinkColors[0]);
                }
                else if (chainIndex < 9)
                {
                    chainLink.SetColors(chainLinkColors[1], chainLinkColors[1]);
                }
                else if (chainIndex < 14)
                {
                    chainLink.SetColors(chainLinkColors[2], chainLinkColors[2]);
                }
                else
                {
                    chainLink.SetColors(chainLinkColors[3], chainLinkColors[3]);
                }

                // The link appears once the chain has three cells, the minimum that can be
                // committed.
                if (chainIndex > 1)
                {
                    chainLink.enabled = true;
                }
                else
                {
                    chainLink.enabled = false;
                }
            }
        }
        else
        {
            chainLink.enabled = false;
        }
    }

    /// <summary>
    /// Resolves one explosion event at a slot. First it removes the four surrounding side cells,
    /// except those of value 4. Then only the first matching case applies, so a frozen cell only
    /// thaws and a grabbed cell is only released. Balls fly to their character, or to the enemy
    /// when the colour has no character, as in ChainPop.
    /// </summary>
    void Explosion(int col, int row)
    {
        for (int i = 0; i < 4; i++)
        {
            int temporaryX = col + areaBombX[i];
            int temporaryY = row + areaBombY[i];
            // Side slots one step away use undoubled offsets; each destroyed side cell returns to
            // sideCellPool and counts in levelAchivements[16].
            if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 0 && temporaryX < matrixCol - 1 && gameMatrix[temporaryX, temporaryY] != null && gameMatrix[temporaryX, temporaryY].sideCell != 4)
            {
                gameMatrix[temporaryX, temporaryY].ResetCell();
                sideCellPoolIndex++;
                sideCellPool[sideCellPoolIndex] = gameMatrix[temporaryX, temporaryY].gameObject;
                gameMatrix[temporaryX, temporaryY] = null;
                levelAchivements[16]++;
                AudioCenter.instance.PlaySFX(28);
            }
        }
        switch (gameMatrix[col, row])
        {
            case null:
                break;
            case var _ when gameMatrix[col, row].frozen != 0:
                gameMatrix[col,row].Freeze(0);
                emptyCellMatrix[col, row].RemoveIce();
                break;
            case var _ when gameMatrix[col, row].isGrabbed:
                gameMatrix[col,row].Grab(false);
                break;
            case var _ when gameMatrix[col, row].moving || gameMatrix[col, row].inChain:
                break;
            case var _ when gameMatrix[col, row].colorID > 0:
                gameMatrix[col, row].HighlightSprite(true);
                // The cell stays in the grid while it flies; PhaseTurnResolving moves it along
                // flyingBalls and returns it to the pool on arrival.
                flyingBalls[flyingBallsCounter] = new FlyingStuff(col, row, gameMatrix[col, row].mainCell.transform.position);
                if (PWRid[gameMatrix[col, row].colorID] != -1)
                {
                    flyingBalls[flyingBallsCounter].AddPoint(charPositions[gameMatrix[col, row].colorID], flightBallChar);
                    flyingBallsCounter++;
                    PWRcur[gameMatrix[col, row].colorID]++;
                }
                else
                {
                    flyingBalls[flyingBallsCounter].AddPoint(enemyPosition, flightBallChar);
                    flyingBallsCounter++;
                }
                gameMatrix[col, row].moving = true;
                levelAchivements[gameMatrix[col, row].colorID]++;
                gameMatrix[col, row].StartFlying();
                break;
            case var _ when gameMatrix[col, row].obstacle != 0:
                GetObstacle(col, row);
                emptyCellMatrix[col, row].RemoveObstacle();
                break;
            // A blast empties a crate of any strength at once, leaving a crate of 0 on the board.
            case var _ when gameMatrix[col, row].crate != 0:
                gameMatrix[col, row].ChangeToCrate(col, row, 0, 0);
                AudioCenter.instance.PlaySFX(26);
                GetCrate(col, row);
                break;
            case var _ when gameMatrix[col, row].isBomb:
                numBomb--;
                ReturnToPool(col, row);
                levelAchivements[7]++;
                thisAnimator.SetTrigger(animatorShakeLowHash);
                break;
            case var _ when gameMatrix[col, row].isKey:
                GetKey(col, row);
                break;
            case var _ when gameMatrix[col, row].isGem:
                GetGem(col, row);
                break;
            case var _ when gameMatrix[col, row].isMob:
                GetMob(col, row);
                break;
            case var _ when gameMatrix[col, row].isZub:
                GetZub(col, row);
                break;
            case var _ when gameMatrix[col, row].isDesease:
                GetDesease(col, row);
                break;
            // A blast stuns a volcano for 3 volcano phases, one more than a neighbouring pop
            // gives.
            case var _ when gameMatrix[col, row].isVolcano && gameMatrix[col, row].volcanoStunned == 0:
                gameMatrix[col, row].volcanoStunned = 3;
                gameMatrix[col, row].StunVolcano(true);
                break;
        }
        emptyCellMatrix[col, row].ExplodeEffect();
        AudioCenter.instance.PlaySFX(24, 0.9f, 1.3f);
    }

    /// <summary>
    /// Resets a main cell, pushes its object onto the main pool stack and empties the slot.
    /// </summary>
    void ReturnToPool(int col, int row)
    {
        gameMatrix[col, row].ResetCell();
        mainCellPoolIndex++;
        mainCellPool[mainCellPoolIndex] = gameMatrix[col, row].gameObject;
        gameMatrix[col, row] = null;
    }

    /// <summary>
    /// Pops one chain cell when its event fires. A grabbed cell is only released. Otherwise the
    /// ball flies to its character, adding real power, or to the enemy, and the pop hits its four
    /// orthogonal neighbours. A side cell between loses strength; else the cell beyond reacts.
    /// Through allreadyLessen, crates, obstacles and ice lose only one level per turn, however many
    /// chain cells touch them.
    /// </summary>
    void ChainPop(int col, int row)
    {
        var cell = gameMatrix[col, row];
        if (cell.isGrabbed)
        {
            gameMatrix[col, row].Grab(false);
            gameMatrix[col, row].HighlightSprite(false);
            gameMatrix[col, row].inChain = false;
            emptyCellMatrix[col, row].ExplodeEffect();
        }
        else
        {
            flyingBalls[flyingBallsCounter] = new FlyingStuff(col, row, gameMatrix[col, row].mainCell.transform.position);
            if (PWRid[chainColor] != -1)
            {
                flyingBalls[flyingBallsCounter].AddPoint(charPositions[chainColor], flightBallChar);
                flyingBallsCounter++;
                PWRcur[chainColor]++;
            }
            else
            {
                flyingBalls[flyingBallsCounter].AddPoint(enemyPosition, flightBallChar);
                flyingBallsCounter++;
            }
            gameMatrix[col, row].moving = true;
            levelAchivements[chainColor]++;
            emptyCellMatrix[col, row].GetElementEffect();
            gameMatrix[col, row].StartFlying();
            AudioCenter.instance.PlaySFX(23);

            for (int i = 0; i < 4; i++)
            {
                int temporaryX = col + areaBombX[i];
                int temporaryY = row + areaBombY[i];
                if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 0 && temporaryX < matrixCol - 1)
                {
                    cell = gameMatrix[temporaryX, temporaryY];
                    if (cell != null)
                    {
                        // Side cells of value 1 to 3 lose one per adjacent pop and are destroyed
                        // at 0; a value of 4 is only unhighlighted.
                        if (cell.sideCell < 4)
                        {
                            cell.sideCell--;
                            if (cell.sideCell == 0)
                            {
                                GenerateParticles(cell.particleHolder.position, sideCellDestroyParticles);
                                cell.ResetCell();
                                sideCellPoolIndex++;
                                sideCellPool[sideCellPoolIndex] = cell.gameObject;
                                gameMatrix[temporaryX, temporaryY] = null;
                                levelAchivements[16]++;
                                AudioCenter.instance.PlaySFX(28);                                
                            }
                            else
                            {
                                GenerateParticles(cell.particleHolder.position, sideCellBreakParticles);
                                cell.HighlightSideCell(false);
                                AudioCenter.instance.PlaySFX(27);
                            }
                        }
                        else
                        {
                            cell.HighlightSideCell(false);
                        }
                    }
                    else
                    {
                        // With no side cell between, the main cell one step away is affected.
                        temporaryX = col + 2 * areaBombX[i];
                        temporaryY = row + 2 * areaBombY[i];

                        if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 1 && temporaryX < matrixCol - 1 && gameMatrix[temporaryX, temporaryY] != null)
                        {
                            cell = gameMatrix[temporaryX, temporaryY];
                            if (cell.frozen != 0 && !cell.allreadyLessen)
                            {
                                cell.frozen--;
                                cell.allreadyLessen = true;
                                cell.Freeze(cell.frozen);
                                emptyCellMatrix[temporaryX, temporaryY].RemoveIce();
                            }
                            else if (cell.isKey)
                            {
                                GetKey(temporaryX, temporaryY);
                            }
                            else if (cell.isGem)
                            {
                                GetGem(temporaryX, temporaryY);
                            }
                            else if (cell.crate > 0 && !cell.allreadyLessen)
                            {
                                cell.allreadyLessen = true;
                                cell.crate--;
                                cell.ChangeToCrate(temporaryX, temporaryY, cell.crate, 0);
                                if (cell.crate == 0)
                                {
                                    GetCrate(temporaryX, temporaryY);
                                    AudioCenter.instance.PlaySFX(30);
                                }
                                else
                                {
                                    emptyCellMatrix[temporaryX, temporaryY].LessenGift();
                                    if(cell.crate == 1)
                                    {
                                        AudioCenter.instance.PlaySFX(31);
                                    }
                                    else
                                    {
                                        AudioCenter.instance.PlaySFX(32);
                                    }
                                }
                                cell.HighlightOther(false);
                            }
                            else if (cell.obstacle > 0 && !cell.allreadyLessen)
                            {
                                cell.HighlightOther(false);
                                cell.allreadyLessen = true;
                                cell.obstacle--;
                                if (cell.obstacle == 0)
                                {
                                    GetObstacle(temporaryX, temporaryY);
                                }
                                else
                                {
                                    cell.ChangeToObstacle(temporaryX, temporaryY, levelStyle, cell.obstacle, 0);
                                }
                                emptyCellMatrix[temporaryX, temporaryY].RemoveObstacle();
                            }
                            else if (cell.isMob)
                            {
                                GetMob(temporaryX, temporaryY);
                            }
                            else if (cell.isZub)
                            {
                                GetZub(temporaryX, temporaryY);
                            }
                            else if (cell.isDesease)
                            {
                                GetDesease(temporaryX, temporaryY);
                            }
                            else if (cell.isVolcano)
                            {
                                cell.HighlightOther(false);
                                if (cell.volcanoStunned == 0)
                                {
                                    // A neighbouring pop stuns a volcano for 2 volcano phases.
                                    cell.volcanoStunned = 2;
                                    cell.StunVolcano(true);
                                    emptyCellMatrix[temporaryX, temporaryY].KillEffect();
                                }
                            }
                        }
                    }
                }
            }
            // Popping on oil cleans it and removes its bit from each neighbour's oilAround, using
            // the same values ProcessField added.
            if (emptyCellMatrix[col, row].oilPresent)
            {
                if (col != matrixCol - 3)
                {
                    emptyCellMatrix[col + 2, row].NeighbourChanged(-8);
                }
                if (col != 2)
                {
                    emptyCellMatrix[col - 2, row].NeighbourChanged(-2);
                }
                if (row != matrixRow - 3)
                {
                    emptyCellMatrix[col, row + 2].NeighbourChanged(-1);
                }
                if (row != 0)
                {
                    emptyCellMatrix[col, row - 2].NeighbourChanged(-4);
                }
                emptyCellMatrix[col, row].CleanOil();
                levelAchivements[19]++;
            }
        }
    }

    /// <summary>
    /// Rewards a key and lowers the key count so RandomCell may spawn another. The slot is freed
    /// immediately, but the object returns to the pool 1 second later through ReturnToPoolDelayed.
    /// </summary>
    void GetKey(int col, int row)
    {
        GetResources(keyRewardID, keyReward);
        emptyCellMatrix[col, row].ResourceEffect();
        AudioCenter.instance.PlaySFX(25);
        numKey--;
        gameMatrix[col, row].ResourceFalling();
        StartCoroutine(ReturnToPoolDelayed(1, col, row));
    }

    /// <summary>
    /// Counts the obstacle and returns its cell to the pool.
    /// </summary>
    void GetObstacle(int col, int row)
    {
        GetResources(obstacleRewardID, obstacleReward);
        levelAchivements[13]++;
        gameMatrix[col, row].ResetCell();
        ReturnToPool(col, row);
    }

    /// <summary>
    /// Works like GetKey but with the gem reward and counter.
    /// </summary>
    void GetGem(int col, int row)
    {
        GetResources(gemRewardID, gemReward);
        levelAchivements[8]++;
        emptyCellMatrix[col, row].ResourceEffect();
        AudioCenter.instance.PlaySFX(25);
        numGem--;
        gameMatrix[col, row].ResourceFalling();
        StartCoroutine(ReturnToPoolDelayed(1, col, row));
    }

    /// <summary>
    /// Rewards and counts an opened crate; the crate cell itself stays on the board.
    /// </summary>
    void GetCrate(int col, int row)
    {
        GetResources(crateRewardID, crateReward);
        emptyCellMatrix[col,row].OpenGift();
        AudioCenter.instance.PlaySFX(25);
        levelAchivements[6]++;
    }

    /// <summary>
    /// This and the next two methods reward, play an effect, return the cell to the pool and count
    /// it. GetZub and GetDesease also lower their board counts, and numZub feeds the RandomCell
    /// cap.
    /// </summary>
    void GetMob(int col, int row)
    {
        GetResources(mobRewardID, mobReward);
        ReturnToPool(col, row);
        emptyCellMatrix[col, row].KillEffect();
        levelAchivements[12]++;
        AudioCenter.instance.PlaySFX(17);
    }
    void GetZub(int col, int row)
    {
        GetResources(zubRewardID, zubReward);
        emptyCellMatrix[col, row].KillEffect();
        ReturnToPool(col, row);
        numZub--;
        levelAchivements[14]++;
    }
    void GetDesease(int col, int row)
    {
        // Destroying any desease cell cancels spreading in the coming PhaseDesease.
        spreadDesease = false;
        GetResources(deseaseRewardID, deseaseReward);
        emptyCellMatrix[col, row].CoruptKillEffect();
        ReturnToPool(col, row);
        numDesease--;
        levelAchivements[15]++;
        AudioCenter.instance.PlaySFX(15, 0.8f, 1.1f);
    }

    /// <summary>
    /// Refill phase. With nothing moving it calls CellsFalling; if no move starts, the board is
    /// settled and play continues. The first refill of a cycle goes to PhaseCharacterPowerUp and
    /// the second to PhaseEvaluation. Otherwise each moving cell's progress advances by dT *
    /// fallingSpeed, clamped at 1, with its landing slot flagged to wobble. Once all arrive,
    /// cellsMoving is cleared so the next frame starts another step.
    /// </summary>
    void PhaseNewBalls()
    {
        // Pausing is allowed again at every refill.
        pauseDisabled = false;
        if (cellsMoving == 0)
        {
            CellsFalling();
            if (cellsMoving == 0)
            {
                playPhase++;
                firstTimeInPhase = true;
                if (playPhase == 1)
                {
                    gamePlayPhase = new GamePlayPhase(PhaseCharacterPowerUp);
                }
                else
                {
                    gamePlayPhase = new GamePlayPhase(PhaseEvaluation);
                }
            }
        }
        else
        {
            shouldContinue = true;
            for (int i = 0; i < cellsMoving; i++)
            {
                if (cellsThatMove[i].percent < 1)
                {
                    shouldContinue = false;
                    cellsThatMove[i].percent += dT * fallingSpeed;
                    if (cellsThatMove[i].percent > 1)
                    {
                        cellsThatMove[i].percent = 1;
                        emptyCellMatrix[cellsThatMove[i].x, cellsThatMove[i].y].shouldWobble = true;
                    }
                    gameMatrix[cellsThatMove[i].x, cellsThatMove[i].y].Padaj(cellsThatMove[i].percent);

                }
            }
            if (shouldContinue)
            {
                cellsMoving = 0;
            }
        }
    }

    /// <summary>
    /// Places a power-up for each character whose power reached PWRneed. On the first frame, each
    /// such character picks a random new ball in row 0, preferring its own colour, then any colour,
    /// then new balls in row 2. It schedules an event after powerUpPrepAnimation and resets the
    /// character's power to 0. Events then run one at a time from the last: countdown, projectile
    /// flight, then the cell becomes that character's power-up.
    /// </summary>
    void PhaseCharacterPowerUp()
    {
        if (firstTimeInPhase)
        {
            firstTimeInPhase = false;
            eventNumber = -1;
            for (int i = 1; i < 6; i++)
            {
                if (PWRid[i] != -1 && PWRcur[i] >= PWRneed[i])
                {
                    newCellsCounter = 0;
                    for (int j = 2; j < matrixCol - 2; j = j + 2)
                    {
                        if (gameMatrix[j, 0] != null && gameMatrix[j, 0].isNew && gameMatrix[j, 0].colorID == i)
                        {
                            newCells[newCellsCounter] = new EventPlanner(j, 0, 0, false);
                            newCellsCounter++;
                        }
                    }
                    if (newCellsCounter == 0)
                    {
                        for (int j = 2; j < matrixCol - 2; j = j + 2)
                        {
                            if (gameMatrix[j, 0] != null && gameMatrix[j, 0].isNew)
                            {
                                newCells[newCellsCounter] = new EventPlanner(j, 0, 0, false);
                                newCellsCounter++;
                            }
                        }
                        if (newCellsCounter == 0)
                        {
                            for (int j = 2; j < matrixCol - 2; j = j + 2)
                            {
                                if (gameMatrix[j, 2] != null && gameMatrix[j, 2].isNew)
                                {
                                    newCells[newCellsCounter] = new EventPlanner(j, 2, 0, false);
                                    newCellsCounter++;
                                }
                            }
                        }
                    }
                    if (newCellsCounter > 0)
                    {
                        eventNumber++;
                        tmpCol = UnityEngine.Random.Range(0, newCellsCounter);
                        counters[eventNumber] = new EventPlanner(newCells[tmpCol].x, newCells[tmpCol].y, powerUpPrepAnimation, i);
                        gameMatrix[newCells[tmpCol].x, newCells[tmpCol].y].isNew = false;
                        PWRcur[i] = 0;
                    }
                }
                // Returns every present character to its rest pose and position.
                if (charAnimator[i] != null)
                {
                    charAnimator[i].SetBool("Collect", false);
                    charAnimator[i].SetBool("Shoot", false);

                    charObject[i].position = inactiveCharPos[i];
                }
            }
        }
        if (eventNumber > -1)
        {
            // The explosion flag marks the event as started, and its colour is read once into
            // tmpColorID, which later frames keep using.
            if (!counters[eventNumber].explosion)
            {
                counters[eventNumber].explosion = true;
                tmpColorID = (byte)counters[eventNumber].colorId;
            }
            if (counters[eventNumber].counter > 0)
            {
                counters[eventNumber].counter -= dT;
                if (counters[eventNumber].counter <= 0)
                {
                    counters[eventNumber].counter = 0;
                    flyingBalls[0] = new FlyingStuff(counters[eventNumber].x, counters[eventNumber].y, characterCells[tmpColorID].mainCell.transform.position);
                    tmpPos1 = gameMatrix[counters[eventNumber].x, counters[eventNumber].y].transform.position;
                    tmpPos1.z = characterCells[counters[eventNumber].colorId].mainCell.transform.position.z;
                    flyingBalls[0].AddPoint(tmpPos1, flightPowerUp);
                    characterCells[tmpColorID].ChangeToPowerUP(true);
                    characterCells[tmpColorID].StartJumping();
                    charAnimator[tmpColorID].SetBool("Collect", true);
                    charAnimator[tmpColorID].SetBool("Shoot", true);
                    AudioCenter.instance.PlaySFX(3);
                }
            }
            if (!flyingBalls[0].isFinished)
            {
                characterCells[tmpColorID].mainCell.transform.position = flyingBalls[0].ContinueAlongPath(dT);
                if (flyingBalls[0].isFinished)
                {
                    gameMatrix[flyingBalls[0].x, flyingBalls[0].y].ChangeToPowerUP(tmpColorID, PWRid[tmpColorID], true);
                    characterCells[tmpColorID].HideCell();
                    eventNumber--;
                }
            }
        }
        // With no events left, or none scheduled, play moves on to the enemy attack.
        if (eventNumber < 0)
        {
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhaseEnemyAttack);
            firstTimeInPhase = true;
        }
    }

    /// <summary>
    /// Snapshots the board and runs the current enemy's attack. The snapshot sorts occupied play
    /// slots into changeable cells, unfrozen power-ups, unfrozen mobs, desease and volcano cells
    /// for the following phases. The enemy attacks only when its counter is 0 and its ID is 3, 4 or
    /// 5. It chooses attackNum distinct cells, and after enemyAttackDelay each is turned into a zub
    /// (3), frozen by attackStr (4) or made a mob (5).
    /// </summary>
    void PhaseEnemyAttack()
    {
        if (firstTimeInPhase)
        {
            if (curentEnemy < numberOfEnemies)
            {
                enemyCamScript.MoveToPosition(enemies[curentEnemy].pos);
            }
            firstTimeInPhase = false;

            existingDeseaseCounter = 0;
            existingMobsCounter = 0;
            existingPowerCellsCounter = 0;
            existingRegularCellsCounter = 0;
            existingVolcanoCounter = 0;
            passCounters = true;
            passFlight = true;

            for (int row = matrixRow - 3; row > -1; row = row - 2)
            {
                for (int col = matrixCol - 3; col > 1; col = col - 2)
                {
                    tmpCellScript = gameMatrix[col, row];
                    if (tmpCellScript != null)
                    {
                        if (tmpCellScript.isChangeable)
                        {
                            existingRegularCells[existingRegularCellsCounter] = new EventPlanner(col, row, 0, false);
                            existingRegularCellsCounter++;
                        }
                        else if (tmpCellScript.isPowerUp && tmpCellScript.frozen == 0)
                        {
                            existingPowerCells[existingPowerCellsCounter] = new EventPlanner(col, row, 0, false);
                            existingPowerCellsCounter++;
                        }
                        else if (tmpCellScript.isMob && tmpCellScript.frozen == 0)
                        {
                            existingMobs[existingMobsCounter] = new EventPlanner(col, row, 0, false);
                            existingMobsCounter++;
                        }
                        else if (tmpCellScript.isDesease)
                        {
                            existingDesease[existingDeseaseCounter] = new EventPlanner(col, row, 0, false);
                            existingDeseaseCounter++;
                        }
                        else if (tmpCellScript.isVolcano)
                        {
                            existingVolcano[existingVolcanoCounter] = new EventPlanner(col, row, 0, false);
                            existingVolcanoCounter++;
                        }
                    }
                }
            }
            if (curentEnemy < numberOfEnemies && enemies[curentEnemy].counter == 0)
            {
                eventNumber = -1;
                if (enemies[curentEnemy].ID == 3 || enemies[curentEnemy].ID == 4 || enemies[curentEnemy].ID == 5)
                {
                    for (int indexAttack = 0; indexAttack < enemies[curentEnemy].attackNum; indexAttack++)
                    {
                        eventNumber++;
                        do
                        {
                            // ID 4 aims at a power-up half the time when any exist. The explosion
                            // flag marks entries already chosen, and the loop redraws until it
                            // finds an unchosen one. Here tmpRow receives the column and tmpCol
                            // the row.
                            if (enemies[curentEnemy].ID == 4 && existingPowerCellsCounter > 0 && UnityEngine.Random.Range(0, 10) < 5)
                            {
                                tmpCol = UnityEngine.Random.Range(0, existingPowerCellsCounter);
                                shouldSearch = existingPowerCells[tmpCol].explosion;
                                if (!shouldSearch)
                                {
                                    existingPowerCells[tmpCol].explosion = true;
                                    tmpRow = existingPowerCells[tmpCol].x;
                                    tmpCol = existingPowerCells[tmpCol].y;
                                }
                            }
                            else
                            {
                                tmpCol = UnityEngine.Random.Range(0, existingRegularCellsCounter);
                                shouldSearch = existingRegularCells[tmpCol].explosion;
                                if (!shouldSearch)
                                {
                                    existingRegularCells[tmpCol].explosion = true;
                                    tmpRow = existingRegularCells[tmpCol].x;
                                    tmpCol = existingRegularCells[tmpCol].y;
                                }
                            }
                        } while (shouldSearch);
                        counters[eventNumber] = new EventPlanner(tmpRow, tmpCol, enemyAttackDelay, false);
                    }
                }
                // Here the events run from index 0 to eventNumber inclusive.
                passCounters = false;
                flyingBallsCounter = 0;
            }
        }
        if (!passCounters)
        {
            passCounters = true;
            for (int i = 0; i < eventNumber + 1; i++)
            {
                if (counters[i].counter != 0)
                {
                    passCounters = false;
                    counters[i].counter -= dT;
                    if (counters[i].counter < 0)
                    {
                        counters[i].counter = 0;
                    }
                    if (counters[i].counter == 0)
                    {
                        // The projectile takes the look of the attack and flies from enemyPosition
                        // to the target at its own depth.
                        if (enemies[curentEnemy].ID == 3)
                        {
                            enemyCells[i].ChangeToZub(counters[i].x, counters[i].y, 0);
                            AudioCenter.instance.PlaySFX(6);
                        }
                        else if (enemies[curentEnemy].ID == 4)
                        {
                            enemyCells[i].Freeze(enemies[curentEnemy].attackStr);
                            AudioCenter.instance.PlaySFX(5);
                        }
                        else if (enemies[curentEnemy].ID == 5)
                        {
                            enemyCells[i].ChangeToMob(counters[i].x, counters[i].y, 0);
                            AudioCenter.instance.PlaySFX(4);
                        }
                        enemyCells[i].StartJumping();
                        flyingBalls[flyingBallsCounter] = new FlyingStuff(counters[i].x, counters[i].y, enemyPosition);
                        tmpPos1 = gameMatrix[counters[i].x, counters[i].y].transform.position;
                        tmpPos1.z = enemyCells[i].mainCell.transform.position.z;
                        flyingBalls[flyingBallsCounter].AddPoint(tmpPos1, enemyAttackFlight);
                        flyingBallsCounter++;
                        enemies[curentEnemy].Laugh();
                    }
                }
            }
        }
        if (!passFlight || !passCounters)
        {
            passFlight = true;
            for (int i = 0; i < flyingBallsCounter; i++)
            {
                if (!flyingBalls[i].isFinished)
                {
                    passFlight = false;
                    enemyCells[i].mainCell.transform.position = flyingBalls[i].ContinueAlongPath(dT);
                    // On landing the projectile is hidden and the target itself is changed.
                    if (flyingBalls[i].isFinished)
                    {
                        enemyCells[i].HideCell();
                        if (enemies[curentEnemy].ID == 3)
                        {
                            gameMatrix[flyingBalls[i].x, flyingBalls[i].y].ChangeToZub(flyingBalls[i].x, flyingBalls[i].y, 0);
                        }
                        else if (enemies[curentEnemy].ID == 4)
                        {
                            gameMatrix[flyingBalls[i].x, flyingBalls[i].y].Freeze(enemies[curentEnemy].attackStr);
                        }
                        else if (enemies[curentEnemy].ID == 5)
                        {
                            gameMatrix[flyingBalls[i].x, flyingBalls[i].y].ChangeToMob(flyingBalls[i].x, flyingBalls[i].y, 0);
                        }
                    }
                }
            }
        }
        // When both are done, or there was no attack, the enemy advances its turn and the volcano
        // phase begins.
        if (passCounters && passFlight)
        {
            if (curentEnemy < numberOfEnemies)
            {
                enemies[curentEnemy].NextTurn();
            }
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhaseVolcano);
            firstTimeInPhase = true;
        }

    }

    /// <summary>
    /// Handles the snapshot's volcanoes one at a time by volcanoIndex, with passCounters meaning
    /// ready for the next volcano. A stunned volcano loses one stun and is skipped, waking at 0. An
    /// active one picks a random empty or changeable slot among its eight neighbours, waits
    /// volcanoAttackDelay, and flings desease along flyingBalls[0]. An empty target gets a pool
    /// cell first; with no valid neighbour the volcano is skipped.
    /// </summary>
    void PhaseVolcano()
    {
        if (firstTimeInPhase)
        {
            firstTimeInPhase = false;
            volcanoIndex = 0;
        }
        if (existingVolcanoCounter > 0 && volcanoIndex < existingVolcanoCounter)
        {
            if (passCounters)
            {
                if (gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].volcanoStunned == 0)
                {
                    existingRegularCellsCounter = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        int temporaryX = existingVolcano[volcanoIndex].x + 2 * areaBombX[i];
                        int temporaryY = existingVolcano[volcanoIndex].y + 2 * areaBombY[i];
                        if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 1 && temporaryX < matrixCol - 1)
                        {
                            if (gameMatrix[temporaryX, temporaryY] == null || gameMatrix[temporaryX, temporaryY].isChangeable)
                            {
                                existingRegularCells[existingRegularCellsCounter] = new EventPlanner(temporaryX, temporaryY, 0, false);
                                existingRegularCellsCounter++;
                            }
                        }
                    }

                    if (existingRegularCellsCounter > 0)
                    {
                        targetIndex = UnityEngine.Random.Range(0, existingRegularCellsCounter);
                        counters[0] = new EventPlanner(existingRegularCells[targetIndex].x, existingRegularCells[targetIndex].y, volcanoAttackDelay, volcanoIndex);
                        passCounters = false;
                        AudioCenter.instance.PlaySFX(12);
                    }
                    else
                    {
                        volcanoIndex++;
                    }
                }
                else
                {
                    gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].volcanoStunned--;
                    if (gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].volcanoStunned == 0)
                    {
                        gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].StunVolcano(false);
                        AudioCenter.instance.PlaySFX(14);
                    }
                    volcanoIndex++;
                }
            }
            // Between volcanoes, counters[0] has a zero countdown and flyingBalls[0] is finished,
            // so these blocks do nothing until a target has been scheduled.
            if (counters[0].counter != 0)
            {
                counters[0].counter -= dT;
                if (counters[0].counter < 0)
                {
                    counters[0].counter = 0;
                }
                if (counters[0].counter == 0)
                {
                    gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].FlingDesease(true);
                    flyingBalls[0] = new FlyingStuff(counters[0].x, counters[0].y, gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].layer2Sprite.transform.position);
                    flyingBalls[0].AddPoint(emptyCellMatrix[counters[0].x, counters[0].y].bombMarker.transform.position, volcanoAttackFlight);
                    AudioCenter.instance.PlaySFX(7);
                }
            }
            if (!flyingBalls[0].isFinished)
            {
                gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].layer2Sprite.transform.position = flyingBalls[0].ContinueAlongPath(dT);
                if (flyingBalls[0].isFinished)
                {
                    if (gameMatrix[counters[0].x, counters[0].y] == null)
                    {
                        tmpCell = mainCellPool[mainCellPoolIndex];
                        mainCellPool[mainCellPoolIndex] = null;
                        mainCellPoolIndex--;
                        tmpCell.transform.localPosition = positionMatrix[counters[0].x, counters[0].y];
                        gameMatrix[counters[0].x, counters[0].y] = tmpCell.GetComponent<CellScript>();
                    }
                    gameMatrix[counters[0].x, counters[0].y].ChangeToDesease(counters[0].x, counters[0].y);
                    emptyCellMatrix[counters[0].x, counters[0].y].CorruptSpawn();
                    gameMatrix[existingVolcano[volcanoIndex].x, existingVolcano[volcanoIndex].y].FlingDesease(false);
                    volcanoIndex++;
                    passCounters = true;
                }
            }
        }
        else
        {
            // Runs when all volcanoes are handled or none exist.
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhaseDesease);
            firstTimeInPhase = true;
        }
    }

    /// <summary>
    /// Spreads desease to at most one cell per cycle, and only while spreadDesease holds. Each
    /// snapshot desease cell offers its four orthogonal neighbours on the field, not walled off by
    /// a side cell, that are empty or an unfrozen, ungrabbed changeable cell, bomb or power-up. One
    /// candidate is chosen at random; its colorId stores the source desease index, whose slot
    /// tmpCol and tmpRow keep during the flight.
    /// </summary>
    void PhaseDesease()
    {
        if (firstTimeInPhase && spreadDesease && existingDeseaseCounter > 0)
        {
            firstTimeInPhase = false;
            existingRegularCellsCounter = 0;
            for (int i = 0; i < existingDeseaseCounter; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    int temporaryX = existingDesease[i].x + 2 * areaBombX[j];
                    int temporaryY = existingDesease[i].y + 2 * areaBombY[j];
                    if (temporaryY > -1 && temporaryY < matrixRow - 1 && temporaryX > 1 && temporaryX < matrixCol - 1 && CellsAreVisible(existingDesease[i].x, existingDesease[i].y, temporaryX, temporaryY))
                    {
                        tmpCellScript = gameMatrix[temporaryX, temporaryY];
                        if (tmpCellScript == null || (tmpCellScript.frozen == 0 && !tmpCellScript.isGrabbed && (tmpCellScript.isChangeable || tmpCellScript.isBomb || tmpCellScript.isPowerUp)))
                        {
                            existingRegularCells[existingRegularCellsCounter] = new EventPlanner(temporaryX, temporaryY, 0, i);
                            existingRegularCellsCounter++;
                        }
                    }
                }
            }
            if (existingRegularCellsCounter > 0)
            {
                tmpCol = UnityEngine.Random.Range(0, existingRegularCellsCounter);
                counters[0] = new EventPlanner(existingRegularCells[tmpCol].x, existingRegularCells[tmpCol].y, deseaseAttackDelay, existingRegularCells[tmpCol].colorId);
                passCounters = false;
            }
        }
        if (counters[0].counter != 0)
        {
            counters[0].counter -= dT;
            if (counters[0].counter < 0)
            {
                counters[0].counter = 0;
            }
            if (counters[0].counter == 0)
            {
                tmpCol = existingDesease[counters[0].colorId].x;
                tmpRow = existingDesease[counters[0].colorId].y;
                gameMatrix[tmpCol, tmpRow].FlingDesease(true);
                flyingBalls[0] = new FlyingStuff(counters[0].x, counters[0].y, gameMatrix[tmpCol, tmpRow].layer2Sprite.transform.position);
                flyingBalls[0].AddPoint(emptyCellMatrix[counters[0].x, counters[0].y].bombMarker.transform.position, deseaseAttackFlight);
                AudioCenter.instance.PlaySFX(7);
            }
        }
        if (!flyingBalls[0].isFinished)
        {
            gameMatrix[tmpCol, tmpRow].layer2Sprite.transform.position = flyingBalls[0].ContinueAlongPath(dT);
            if (flyingBalls[0].isFinished)
            {
                if (gameMatrix[counters[0].x, counters[0].y] == null)
                {
                    tmpCell = mainCellPool[mainCellPoolIndex];
                    mainCellPool[mainCellPoolIndex] = null;
                    mainCellPoolIndex--;
                    tmpCell.transform.localPosition = positionMatrix[counters[0].x, counters[0].y];
                    gameMatrix[counters[0].x, counters[0].y] = tmpCell.GetComponent<CellScript>();
                    gameMatrix[counters[0].x, counters[0].y].ChangeToDesease(counters[0].x, counters[0].y);
                }
                else
                {
                    emptyCellMatrix[counters[0].x, counters[0].y].CorruptSpawn();
                    gameMatrix[counters[0].x, counters[0].y].ChangeToDesease(counters[0].x, counters[0].y);
                }
                gameMatrix[tmpCol, tmpRow].FlingDesease(false);
            }
        }
        // With nothing scheduled both conditions already hold, so the phase ends on its first
        // frame and re-enables spreading for the next cycle.
        if (counters[0].counter == 0 && flyingBalls[0].isFinished)
        {
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhaseMob);
            firstTimeInPhase = true;
            spreadDesease = true;
        }
    }

    /// <summary>
    /// Each snapshot mob jumps onto a cell and takes its place. The board is rescanned first, since
    /// the volcano and desease phases may have changed it. Each mob picks a distinct target: an
    /// unfrozen power-up 40% of the time when any exist, otherwise a changeable cell. The mob index
    /// is stored in colorId, and after enemyAttackDelay the mob flies there.
    /// </summary>
    void PhaseMob()
    {
        if (firstTimeInPhase && existingMobsCounter > 0)
        {
            firstTimeInPhase = false;
            existingRegularCellsCounter = 0;
            existingPowerCellsCounter = 0;

            for (int row = matrixRow - 3; row > -1; row = row - 2)
            {
                for (int col = matrixCol - 3; col > 1; col = col - 2)
                {
                    tmpCellScript = gameMatrix[col, row];
                    if (tmpCellScript != null)
                    {
                        if (tmpCellScript.isChangeable)
                        {
                            existingRegularCells[existingRegularCellsCounter] = new EventPlanner(col, row, 0, false);
                            existingRegularCellsCounter++;
                        }
                        else if (tmpCellScript.isPowerUp && tmpCellScript.frozen == 0)
                        {
                            existingPowerCells[existingPowerCellsCounter] = new EventPlanner(col, row, 0, false);
                            existingPowerCellsCounter++;
                        }
                    }
                }
            }
            // Unlike PhaseEnemyAttack, eventNumber counts events here.
            eventNumber = 0;
            for(int indexAttack = 0; indexAttack < existingMobsCounter; indexAttack++)
                    {
                do
                {
                    if (existingPowerCellsCounter > 0 && UnityEngine.Random.Range(0, 10) < 4)
                    {
                        tmpCol = UnityEngine.Random.Range(0, existingPowerCellsCounter);
                        shouldSearch = existingPowerCells[tmpCol].explosion;
                        if (!shouldSearch)
                        {
                            existingPowerCells[tmpCol].explosion = true;
                            tmpRow = existingPowerCells[tmpCol].x;
                            tmpCol = existingPowerCells[tmpCol].y;
                        }
                    }
                    else
                    {
                        tmpCol = UnityEngine.Random.Range(0, existingRegularCellsCounter);
                        shouldSearch = existingRegularCells[tmpCol].explosion;
                        if (!shouldSearch)
                        {
                            existingRegularCells[tmpCol].explosion = true;
                            tmpRow = existingRegularCells[tmpCol].x;
                            tmpCol = existingRegularCells[tmpCol].y;
                        }
                    }
                } while (shouldSearch);
                counters[eventNumber] = new EventPlanner(tmpRow, tmpCol, enemyAttackDelay, indexAttack);
                eventNumber++;
                passCounters = false;
                flyingBallsCounter = 0;
            }
        }
        if (!passCounters)
        {
            passCounters = true;
            for (int i = 0; i < eventNumber; i++)
            {
                if (counters[i].counter != 0)
                {
                    passCounters = false;
                    counters[i].counter -= dT;
                    if (counters[i].counter < 0)
                    {
                        counters[i].counter = 0;
                    }
                    if (counters[i].counter == 0)
                    {
                        tmpCol = existingMobs[counters[i].colorId].x;
                        tmpRow = existingMobs[counters[i].colorId].y;
                        flyingBalls[flyingBallsCounter] = new FlyingStuff(counters[i].x, counters[i].y, gameMatrix[tmpCol, tmpRow].layer2Sprite.transform.position);
                        flyingBalls[flyingBallsCounter].AddPoint(gameMatrix[counters[i].x, counters[i].y].layer2Sprite.transform.position, mobAttackFlight);
                        flyingBalls[flyingBallsCounter].eventNumber = counters[i].colorId;
                        flyingBallsCounter++;
                        gameMatrix[tmpCol, tmpRow].StartJumping();
                        AudioCenter.instance.PlaySFX(16);
                    }
                }
            }
        }
        if (!passFlight || !passCounters)
        {
            passFlight = true;
            for (int i = 0; i < flyingBallsCounter; i++)
            {
                if (!flyingBalls[i].isFinished)
                {
                    passFlight = false;
                    tmpCol = existingMobs[flyingBalls[i].eventNumber].x;
                    tmpRow = existingMobs[flyingBalls[i].eventNumber].y;
                    gameMatrix[tmpCol, tmpRow].mainCell.transform.position = flyingBalls[i].ContinueAlongPath(dT);
                    if (flyingBalls[i].isFinished)
                    {
                        // The mob's old slot is emptied and the target returned to the pool before
                        // the mob is stored in the target slot, leaving a gap for the next refill.
                        var cellTemp = gameMatrix[tmpCol, tmpRow];
                        gameMatrix[tmpCol, tmpRow] = null;
                        ReturnToPool(flyingBalls[i].x, flyingBalls[i].y);
                        gameMatrix[flyingBalls[i].x, flyingBalls[i].y] = cellTemp;
                        cellTemp.ChangeCell(flyingBalls[i].x, flyingBalls[i].y);
                        cellTemp.Spawn(positionMatrix[flyingBalls[i].x, flyingBalls[i].y]);
                    }

                }
            }
        }
        if (passCounters && passFlight)
        {
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhaseNewBalls);
            firstTimeInPhase = true;
        }
    }

    /// <summary>
    /// Checks the outcome after the second refill. Meeting every goal wins (immediately when the
    /// level has no goals), starting LevelWon and freezing play. With no moves left NoMoreMoves
    /// starts; otherwise the hint search runs.
    /// </summary>
    void PhaseEvaluation()
    {
        for (int i = 1; i < 6; i++)
        {
            if (charAnimator[i] != null)
            {
                charAnimator[i].SetBool("Collect", false);
                charAnimator[i].SetBool("Shoot", false);
            }
        }

        winConditions = true;
        for (int i = 0; i < numberOfGoals; i++)
        {
            if (levelAchivements[goalsID[i]] < goalsQty[i])
            {
                winConditions = false;
                break;
            }
        }
        if (winConditions)
        {
            playPhase = 99;
            gamePlayPhase = new GamePlayPhase(PhasePause);
            firstTimeInPhase = true;
            pauseDisabled = true;
            StartCoroutine(LevelWon());
        }
        else if (numberOfMoves == 0)
        {
            pauseDisabled = true;
            gamePlayPhase = new GamePlayPhase(PhasePause);
            StartCoroutine(NoMoreMoves());
        }
        else
        {
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhaseHintSearch);
            firstTimeInPhase = true;
        }
    }

    /// <summary>
    /// Finds a chain to hint, then hands over to player input. The first two moves of an unplayed
    /// level with tutorials use the file's tutorial chains and start the tutorial cursor. Otherwise
    /// each selectable cell is tried as the middle of a three-cell chain; if none works the board
    /// is shuffled, up to six times, after which the level is lost.
    /// </summary>
    void PhaseHintSearch()
    {
        if (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves && tutorialExists>0)
        {
            Vector3[] posArray = new Vector3[tutorialCells.Length];
            hintCells = new Chain[tutorialCells.Length];
            for (int i = 0; i < hintCells.Length; i++)
            {
                hintCells[i] = tutorialCells[i];
                posArray[i] = positionMatrix[tutorialCells[i].x, tutorialCells[i].y];
            }
            tutorialCursor.InitialiseMove(posArray);
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhasePlayerInput);
            firstTimeInPhase = true;
            showHint = true;
        }
        else if (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves - 1 && tutorialExists > 1)
        {
            Vector3[] posArray = new Vector3[tutorialCells2.Length];
            hintCells = new Chain[tutorialCells2.Length];
            for (int i = 0; i < hintCells.Length; i++)
            {
                hintCells[i] = tutorialCells2[i];
                posArray[i] = positionMatrix[tutorialCells2[i].x, tutorialCells2[i].y];
            }
            tutorialCursor.InitialiseMove(posArray);
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhasePlayerInput);
            firstTimeInPhase = true;
            showHint = true;
        }
        else
        {

            hintCells = new Chain[3];

            movableCells.Clear();
            cellPositions.Clear();
            for (int row = matrixRow - 3; row > -1; row = row - 2)
            {
                for (int col = matrixCol - 3; col > 1; col = col - 2)
                {
                    hintConvertorInside = false;
                    hintFoundFirst = false;
                    hintCells[2] = null;
                    tmpCellScript = gameMatrix[col, row];
                    // Gems and field bombs keep their places in a shuffle; other movable cells are
                    // collected together with their slots.
                    if (tmpCellScript != null && tmpCellScript.isMovable && !tmpCellScript.isGem && !tmpCellScript.isBomb)
                    {
                        movableCells.Add(tmpCellScript);
                        cellPositions.Add(new Chain(col, row));
                    }
                    if (tmpCellScript != null && tmpCellScript.isSelectable)
                    {
                        tmpColorID = tmpCellScript.colorID;
                        if (PWRid[tmpColorID] == 1 && tmpCellScript.isPowerUp)
                        {
                            hintConvertorInside = true;
                        }
                        existingRegularCellsCounter = 1;
                        hintCells[1] = new Chain(col, row);
                        for (int i = 0; i < 8; i++)
                        {
                            tmpInt = col + 2 * areaBombX[i];
                            tmpRow = row + 2 * areaBombY[i];
                            if (tmpRow > -1 && tmpRow < matrixRow - 1 && tmpInt > 1 && tmpInt < matrixCol - 1 && gameMatrix[tmpInt, tmpRow] != null)
                            {
                                tmpCellScript = gameMatrix[tmpInt, tmpRow];
                                if (tmpCellScript.isSelectable && CellsAreVisible(col, row, tmpInt, tmpRow))
                                {
                                    // Among visible selectable neighbours of the same colour, the
                                    // first that canBeFirst becomes the start and another becomes
                                    // the end. A converter power-up in the middle accepts any
                                    // changeable neighbour as the end.
                                    if (tmpCellScript.colorID == tmpColorID)
                                    {
                                        if (!hintFoundFirst && tmpCellScript.canBeFirst)
                                        {
                                            hintCells[0] = new Chain(tmpInt, tmpRow);
                                            hintFoundFirst = true;
                                            existingRegularCellsCounter++;
                                        }
                                        else
                                        {
                                            hintCells[2] = new Chain(tmpInt, tmpRow);
                                            existingRegularCellsCounter++;
                                        }
                                    }
                                    else if (hintConvertorInside && tmpCellScript.isChangeable && hintCells[2] == null)
                                    {
                                        hintCells[2] = new Chain(tmpInt, tmpRow);
                                    }
                                }
                                // Stops as soon as both ends are found, checked after each
                                // in-bounds occupied neighbour.
                                if (existingRegularCellsCounter > 2 || i == 7)
                                {
                                    if (hintFoundFirst && hintCells[2] != null)
                                    {
                                        playPhase++;
                                        gamePlayPhase = new GamePlayPhase(PhasePlayerInput);
                                        firstTimeInPhase = true;
                                        showHint = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (shuffleCounter > 5)
            {
                gamePlayPhase = new GamePlayPhase(PhaseLose);
                pauseDisabled = true;
                shuffleCounter = 0;
            }
            else
            {
                shuffleCounter++;
                gamePlayPhase = new GamePlayPhase(PhaseShuffle);
                uiMessages.Shuffle();
                AudioCenter.instance.PlaySFX(18);
                // Deals the slots out at random: cell i takes a random remaining slot. The parent
                // transform moves to the new slot at once, and the visible child is put back at
                // its old world position so the flight can carry it across. Flight time is the
                // distance times shuffleFlight.
                movableCellsCount = movableCells.Count;
                for (int i = 0; movableCellsCount > 0; i++)
                {
                    tmpInt = UnityEngine.Random.Range(0, movableCellsCount);
                    tmpCol = cellPositions[tmpInt].x;
                    tmpRow = cellPositions[tmpInt].y;
                    cellPositions.RemoveAt(tmpInt);


                    movableCells[i].curCol = tmpCol;
                    movableCells[i].curRow = tmpRow;
                    gameMatrix[tmpCol, tmpRow] = movableCells[i];
                    tmpPos1 = movableCells[i].mainCell.transform.position;
                    flyingBalls[i] = new FlyingStuff(tmpCol, tmpRow,tmpPos1);
                    gameMatrix[tmpCol, tmpRow].transform.localPosition = positionMatrix[tmpCol, tmpRow];
                    flyingBalls[i].AddPoint(gameMatrix[tmpCol, tmpRow].mainCell.transform.position, Vector3.Distance(tmpPos1, gameMatrix[tmpCol, tmpRow].mainCell.transform.position) * shuffleFlight);
                    gameMatrix[tmpCol, tmpRow].mainCell.transform.position = tmpPos1;
                    movableCellsCount--;
                }
                movableCellsCount = movableCells.Count;
                passFlight = false;
            }
        }
    }

    /// <summary>
    /// Animates the shuffle flights; once all have finished it returns to PhaseHintSearch, which
    /// checks the new board again.
    /// </summary>
    void PhaseShuffle()
    {
        if (!passFlight)
        {
            passFlight = true;
            for (int i = 0; i < movableCellsCount; i++)
            {
                if (!flyingBalls[i].isFinished)
                {
                    passFlight = false;
                    gameMatrix[flyingBalls[i].x, flyingBalls[i].y].mainCell.transform.position = flyingBalls[i].ContinueAlongPath(dT);
                }
            }
        }
        else
        {
            gamePlayPhase = new GamePlayPhase(PhaseHintSearch);
        }
    }

    /// <summary>
    /// Turns mouse or touch input into a chain while the menu allows it. Pressing starts a chain on
    /// a selectable cell that canBeFirst, grays out other colours and lifts characters whose colour
    /// gains power. Dragging back onto the previous chain cell removes the last one. Release
    /// commits a chain of at least three cells, otherwise unwinds it. On tutorial moves only the
    /// next tutorial cell is accepted.
    /// </summary>
    void PhasePlayerInput()
    {
        if (menuMgr.mouseEnabled)
        {
            // Animates chain
            chainAnimed = !chainAnimed;
            // Advances the texture by an eighth every other frame, wrapping above 1.
            if (chainAnimed)
            {
                chainLinkOffset.y += 0.125f;
                if (chainLinkOffset.y > 1)
                {
                    chainLinkOffset.y--;
                }
                chainLinkMaterial.mainTextureOffset = chainLinkOffset;
            }

            // Check for touch input
            if (Input.GetMouseButtonDown(0))
            {
                touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                touchHit = Physics2D.Raycast(touchPoint, Vector2.zero);
                if (touchHit.collider != null)
                {
                    touchScript = touchHit.collider.GetComponent<EmptyCellScript>();
                    tmpCol = touchScript.curCol;
                    tmpRow = touchScript.curRow;
                    bool followsTutorial = true;
                    // On a tutorial move the chain may only start on the first tutorial cell.
                    if (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves && tutorialExists > 0)
                    {
                        if (tmpCol != hintCells[0].x || tmpRow != hintCells[0].y)
                        {
                            followsTutorial = false;
                        }
                    }
                    if (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves - 1 && tutorialExists > 1)
                    {
                        if (tmpCol != hintCells[0].x || tmpRow != hintCells[0].y)
                        {
                            followsTutorial = false;
                        }
                    }
                    if (followsTutorial)
                    {
                        tmpCellScript = gameMatrix[tmpCol, tmpRow];
                        if (tmpCellScript != null && tmpCellScript.isSelectable && tmpCellScript.canBeFirst)
                        {
                            //AddToChain
                            chainColor = tmpCellScript.colorID;
                            tmpCellScript.AddedToChain();
                            AddToChain(tmpCol, tmpRow);
                            GrayOutOther(chainColor, true);
                            grayPlane.Play("GrayPlaneUp");
                            UpdateUITheory();
                            AudioCenter.instance.PlaySFX(21);
                            for (int i = 1; i < 6; i++)
                            {
                                if (PWRid[i] > -1)
                                {
                                    if (PWRtheory[i] > 0)
                                    {
                                        charAnimator[i].SetBool("Collect", true);
                                        charObject[i].position = activeCharPos[i];
                                    }
                                    else
                                    {
                                        charAnimator[i].SetBool("Collect", false);
                                        charObject[i].position = inactiveCharPos[i];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                touchHit = Physics2D.Raycast(touchPoint, Vector2.zero);
                if (touchHit.collider != null)
                {
                    touchScript = touchHit.collider.GetComponent<EmptyCellScript>();
                    tmpCol = touchScript.curCol;
                    tmpRow = touchScript.curRow;
                    bool followsTutorial = true;
                    if (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves && tutorialExists > 0)
                    {
                        // chainIndex + 2 > length rejects any cell beyond the end of the tutorial
                        // chain before the array is indexed.
                        if (chainIndex + 2 > hintCells.Length || tmpCol != hintCells[chainIndex + 1].x || tmpRow != hintCells[chainIndex + 1].y)
                        {
                            followsTutorial = false;
                        }
                    }
                    if (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves -1 && tutorialExists > 1)
                    {
                        if (chainIndex + 2 > hintCells.Length || tmpCol != hintCells[chainIndex + 1].x || tmpRow != hintCells[chainIndex + 1].y)
                        {
                            followsTutorial = false;
                        }
                    }
                    if (followsTutorial && chainIndex > -1)
                    {
                        // Acts only when the pointer has left the last chain cell.
                        if (tmpCol != chainCells[chainIndex].x || tmpRow != chainCells[chainIndex].y)
                        {
                            if (chainIndex > 0 && tmpCol == chainCells[chainIndex - 1].x && tmpRow == chainCells[chainIndex - 1].y)
                            {
                                RemoveFromChain();
                                AudioCenter.instance.PlaySFX(22);
                            }
                            else
                            {
                                tmpCellScript = gameMatrix[tmpCol, tmpRow];
                                // CellsAreVisible also enforces adjacency, so only the eight
                                // neighbours of the last chain cell qualify.
                                if (tmpCellScript != null && tmpCellScript.isSelectable && !tmpCellScript.inChain && tmpCellScript.colorID == chainColor && CellsAreVisible(chainCells[chainIndex].x, chainCells[chainIndex].y, tmpCol, tmpRow))
                                {
                                    //AddToChain
                                    tmpCellScript.AddedToChain();
                                    AddToChain(tmpCol, tmpRow);
                                    // Pitch rises by 0.02 per chain index.
                                    AudioCenter.instance.PlaySFX(21, 1 + 0.02f * chainIndex);
                                }
                            }
                            // Bonus tiers by chain length: 1 to 5 cells x1, 6 to 9 x1.2, 10 to 14
                            // x1.5, 15 or more x2. The bonus label is updated only when the tier
                            // changes.
                            if (chainIndex < 5)
                            {
                                if (chainBonus != 1)
                                {
                                    bonusUI.HideBonus();
                                }
                                chainBonus = 1;
                            }
                            else if (chainIndex < 9)
                            {
                                if (chainBonus != 1.2f)
                                {
                                    bonusUI.ShowBonus(0);
                                }
                                chainBonus = 1.2f;
                            }
                            else if (chainIndex < 14)
                            {
                                if (chainBonus != 1.5f)
                                {
                                    bonusUI.ShowBonus(1);
                                }
                                chainBonus = 1.5f;
                            }
                            else
                            {
                                if(chainBonus != 2)
                                {
                                    bonusUI.ShowBonus(2);
                                }
                                chainBonus = 2;
                            }

                            UpdateChainVisual();
                            UpdateUITheory();
                            for (int i = 1; i < 6; i++)
                            {
                                if (PWRid[i] > -1)
                                {
                                    if (PWRtheory[i] > 0)
                                    {
                                        charAnimator[i].SetBool("Collect", true);
                                        charObject[i].position = activeCharPos[i];
                                    }
                                    else
                                    {
                                        charAnimator[i].SetBool("Collect", false);
                                        charObject[i].position = inactiveCharPos[i];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Committing needs at least three cells (chainIndex 2) and, on a tutorial move,
                // the whole tutorial chain.
                if (chainIndex < 2 || (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves && tutorialExists > 0 && chainIndex + 1 < hintCells.Length) || (ProfileManager.starsNumber == 0 && numberOfMoves == goalMoves - 1 && tutorialExists > 1 && chainIndex + 1 < hintCells.Length))
                {
                    //Match to short
                    if (chainIndex > -1)
                    {
                        grayPlane.Play("GrayPlaneDown");
                    }
                    while (chainIndex > -1)
                    {
                        RemoveFromChain();
                    }

                    GrayOutOther(chainColor, false);
                    UpdateChainVisual();
                    for (int i = 1; i < 6; i++)
                    {
                        if (charAnimator[i] != null)
                        {
                            charAnimator[i].SetBool("Collect", false);
                            charObject[i].position = inactiveCharPos[i];
                        }
                    }
                } 
                else
                {
                    playPhase++;
                    gamePlayPhase = new GamePlayPhase(PhaseFingerRelease);
                    firstTimeInPhase = true;
                    // The move is spent here, before any cell pops.
                    numberOfMoves--;
                    charInfo.UpdateTurns(numberOfMoves);
                    tutorialCursor.StopTutorialCursor();
                    for (int i = 1; i < 6; i++)
                    {
                        if (PWRtheory[i] > 0 && PWRid[i] > -1)
                        {
                            parentParticle[i].Play(true);
                            elementParticle[i].Emit(PWRtheory[i]);
                            // Shows the character's power-up early when this chain will fill its
                            // bar.
                            if (PWRid[i] != -1 && PWRtheory[i] + PWRcur[i] >= PWRneed[i])
                            {
                                characterCells[i].ChangeToPowerUP(true);
                            }
                        }
                    }
                    charInfo.FinalizeChain();
                }
                // Theory is cleared either way; real power is counted as cells pop.
                for (int i = 1; i < 6; i++)
                {
                    PWRtheory[i] = 0;
                    dmgTheory[i] = 0;
                }
                UpdateUITheory();
            }
            else if (showHint)
            {
                showHint = false;
                for (int i = 0; i < hintCells.Length; i++)
                {
                    StartCoroutine(gameMatrix[hintCells[i].x, hintCells[i].y].Wobble(i));
                }
                Invoke("ShowHint", 3);
            }
        }
    }

    /// <summary>
    /// Turns the committed chain into timed events, after clearing bomb previews so real explosions
    /// start from the true board. Chain cell i pops at attackPrepTime + i * attackChainTime: 0.2,
    /// 0.27, 0.34 s and so on. A bomb power-up in the chain also explodes at its pop time, and
    /// ProcessBomb schedules its blast steps after that. eventNumber ends as the event count.
    /// </summary>
    void PhaseFingerRelease()
    {
        ResetBombMarkers();
        thisAnimator.SetTrigger(animatorPopHash);
        eventNumber = 0;
        eventCounter = attackPrepTime;
        for (int i = 0; i < chainIndex + 1; i++)
        {
            counters[eventNumber] = new EventPlanner(chainCells[i].x, chainCells[i].y, eventCounter, false);
            eventNumber++;
            if (PWRid[chainColor] > 1 && PWRid[chainColor] < 5 && gameMatrix[chainCells[i].x, chainCells[i].y].isPowerUp)
            {
                counters[eventNumber] = new EventPlanner(chainCells[i].x, chainCells[i].y, eventCounter, true);
                eventNumber++;
                ProcessBomb(chainCells[i].x, chainCells[i].y, true, eventCounter);
            }
            eventCounter += attackChainTime;
        }
        // Reverses chainCells so the first cell added comes last. As each pop decrements
        // chainIndex, UpdateChainVisual then drops the link at the end that popped. The events
        // already hold their own coordinates.
        for (int i = 0; i < (chainIndex + 1)/2; i++)
        {
            chainCells[i].Exchange(chainCells[chainIndex - i]);
        }
        grayScreenCounter = attackPrepTime;
        passCounters = false;
        passFlight = false;

        playPhase++;
        gamePlayPhase = new GamePlayPhase(PhaseTurnResolving);
        firstTimeInPhase = true;
    }

    /// <summary>
    /// Plays out events and flights until all are done. Each event reaching zero runs Explosion or
    /// ChainPop. An arriving ball damages the current enemy unless it shares the enemy's colour:
    /// charDmg times chainBonus, doubled for line or area bomb power-ups. For example, damage 40 in
    /// a 1.5 chain deals 60, or 120 as a bomb. The ball then returns to the pool.
    /// </summary>
    void PhaseTurnResolving()
    {
        chainAnimed = !chainAnimed;
        if (chainAnimed)
        {
            chainLinkOffset.y += 0.125f;
            if (chainLinkOffset.y > 1)
            {
                chainLinkOffset.y--;
            }
            chainLinkMaterial.mainTextureOffset = chainLinkOffset;
        }

        if (!passCounters)
        {
            passCounters = true;
            for (int i = 0; i < eventNumber; i++)
            {
                if (counters[i].counter != 0)
                {
                    passCounters = false;
                    counters[i].counter -= dT;
                    if (counters[i].counter < 0)
                    {
                        counters[i].counter = 0;
                    }
                    if (counters[i].counter == 0)
                    {
                        if (counters[i].explosion)
                        {
                            Explosion(counters[i].x, counters[i].y);
                        }
                        else
                        {
                            ChainPop(counters[i].x, counters[i].y);
                            chainIndex--;
                            UpdateChainVisual();
                        }
                    }
                }
            }
        }
        if (!passFlight || !passCounters)
        {
            passFlight = true;
            for (int i = 0; i < flyingRewardsCounter; i++)
            {
                if (!flyingRewards[i].isFinished)
                {
                    passFlight = false;
                    emptyCellMatrix[flyingRewards[i].x, flyingRewards[i].y].rewardHolder.transform.position = flyingRewards[i].ContinueAlongPath(dT);
                    if (flyingRewards[i].isFinished)
                    {
                        emptyCellMatrix[flyingRewards[i].x, flyingRewards[i].y].rewardHolder.SetActive(false);
                        emptyCellMatrix[flyingRewards[i].x, flyingRewards[i].y].rewardHolder.transform.localPosition = Vector3.zero;
                    }
                }
            }
            for (int i = 0; i < flyingBallsCounter; i++)
            {
                // Flights whose slot has been emptied in the meantime are skipped.
                if (!flyingBalls[i].isFinished && gameMatrix[flyingBalls[i].x, flyingBalls[i].y] != null)
                {
                    passFlight = false;
                    gameMatrix[flyingBalls[i].x, flyingBalls[i].y].thisObject.transform.position = flyingBalls[i].ContinueAlongPath(dT);
                    if (flyingBalls[i].isFinished)
                    {
                        if (curentEnemy < numberOfEnemies)
                        {
                            tmpCellScript = gameMatrix[flyingBalls[i].x, flyingBalls[i].y];
                            if (enemies[curentEnemy].colorID != tmpCellScript.colorID)
                            {
                                if (tmpCellScript.isPowerUp && tmpCellScript.powerUpID > 1 && tmpCellScript.powerUpID < 5)
                                {
                                    enemies[curentEnemy].health -= (int)(charDmg[tmpCellScript.colorID] * 2 * chainBonus);
                                }
                                else
                                {
                                    enemies[curentEnemy].health -= (int)(charDmg[tmpCellScript.colorID] * chainBonus);
                                }
                                if (charAnimator[tmpCellScript.colorID] != null)
                                {
                                    charAnimator[tmpCellScript.colorID].SetBool("Shoot", true);
                                }
                                charInfo.UpdateHealth(enemies[curentEnemy].health);
                                enemies[curentEnemy].Hit();
                            }
                            else
                            {
                                enemies[curentEnemy].Laugh();
                            }
                            // Overkill carries over: a dead enemy's negative health is added to
                            // the next one's, so -30 against 200 leaves 170. Each kill gives the
                            // enemy reward, counts levelAchivements[0] and shakes the view.
                            while (curentEnemy < numberOfEnemies && enemies[curentEnemy].health <= 0)
                            {
                                curentEnemy++;
                                if (curentEnemy < numberOfEnemies)
                                {
                                    charInfo.InitialiseEnemyHealth(enemies[curentEnemy].health, enemies[curentEnemy].colorID);
                                    enemies[curentEnemy].health += enemies[curentEnemy - 1].health;
                                    charInfo.UpdateHealth(enemies[curentEnemy].health);
                                }
                                else
                                {
                                    charInfo.InitialiseEnemyHealth(0, 0);
                                }
                                enemies[curentEnemy - 1].Die();
                                GetResources(enemyRewardID1, enemyReward1, true);
                                levelAchivements[0]++;
                                thisAnimator.SetTrigger(animatorShakeHighHash);
                            }
                        }
                        ReturnToPool(flyingBalls[i].x, flyingBalls[i].y);
                    }
                }
            }
        }

        for (int i = 0; i < numberOfGoals; i++)
        {
            if (!goalCheck[i])
            {
                if (goalOldQty[i] != levelAchivements[goalsID[i]])
                {
                    // Shows the remaining quantity; at zero or below the goal is checked once and
                    // then no longer updated.
                    tmpInt = goalsQty[i] - levelAchivements[goalsID[i]];
                    if (tmpInt > 0)
                    {
                        goalHolders[i].UpdateText(tmpInt.ToString());
                        goalOldQty[i] = (byte)levelAchivements[goalsID[i]];
                    }
                    else
                    {
                        goalHolders[i].Check();
                        goalCheck[i] = true;
                    }
                }
            }
        }

        if (passCounters && passFlight)
        {
            playPhase++;
            gamePlayPhase = new GamePlayPhase(PhasePrepareNewTurn);
            firstTimeInPhase = true;
            grayScreenCounter = attackPrepTime;
            eventNumber = 0;
            flyingBallsCounter = 0;
            flyingRewardsCounter = 0;
            shuffleCounter = 0;
            chainIndex = -1;
            UpdateChainVisual();
            // Clears the per-turn flags on every slot of the play area, side slots included.
            for (int row = matrixRow - 3; row > -1; row--)
            {
                for (int col = matrixCol - 3; col > 1; col--)
                {
                    if (gameMatrix[col, row] != null)
                    {
                        gameMatrix[col, row].allreadyLessen = false;
                        gameMatrix[col, row].allreadyProcessed = false;
                        gameMatrix[col, row].isConverted = false;
                        gameMatrix[col, row].chainPassing = 0;
                        gameMatrix[col, row].isNew = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the chain bonus and lowers the gray plane on its first frame, detected because
    /// grayScreenCounter still equals attackPrepTime exactly. It then waits attackPrepTime and
    /// starts a new cycle at PhaseNewBalls with playPhase 0.
    /// </summary>
    void PhasePrepareNewTurn()
    {
        if (chainBonus != 1)
        {
            bonusUI.HideBonus();
        }
        chainBonus = 1;

        if (grayScreenCounter == attackPrepTime)
        {
            grayPlane.Play("GrayPlaneDown");
            GrayOutOther(chainColor, false);
        }
        if (grayScreenCounter != 0)
        {
            grayScreenCounter -= dT;
            if (grayScreenCounter < 0)
            {
                grayScreenCounter = 0;
            }
        }
        else
        {

            playPhase = 0;
            gamePlayPhase = new GamePlayPhase(PhaseNewBalls);
            firstTimeInPhase = true;
        }
    }

    /// <summary>
    /// Records the win once: transfers level counters to the profile, shows the winner screen,
    /// pauses, and unlocks the pending character at level 1 if it is still locked. When the level
    /// came from the editor or had no previous scene, profile entry 9 is zeroed first.
    /// </summary>
    void PhaseWin()
    {
        if(ProfileManager.previousScene == "LevelEditor" || ProfileManager.previousScene == string.Empty)
        {
            ProfileManager.achivments[9] = 0;
        }
        TransferAchivments();
        ProfileManager.LevelWon();
        menuMgr.ShowMenu(winerScreen);
        gamePlayPhase = new GamePlayPhase(PhasePause);
        if (ProfileManager.characterToUnlock != -1)
        {
            if (!ProfileManager.characters[ProfileManager.characterToUnlock].charUnlocked)
            {
                ProfileManager.characters[ProfileManager.characterToUnlock].charUnlocked = true;
                ProfileManager.characters[ProfileManager.characterToUnlock].charLvl = 1;
                ProfileManager.SaveCharacters();
            }
        }
    }

    /// <summary>
    /// Reports the failure, transfers the counters, shows the loser screen and pauses. It is also
    /// reached from ExitGame, declined extra moves and the shuffle limit.
    /// </summary>
    void PhaseLose()
    {
        AnalyticsManager.Instance.LevelFail(levelForAnalytics, ProfileManager.starsNumber);
        TransferAchivments();
        menuMgr.TempShowMenu(loserScreen);
        gamePlayPhase = new GamePlayPhase(PhasePause);
    }

    /// <summary>
    /// Empty phase: Update keeps calling it, so the board stands still until another phase is
    /// assigned.
    /// </summary>
    void PhasePause()
    {

    }
    /// <summary>
    /// Adds each level counter to the profile except index 10, which is paid out as coins; indices
    /// 9 and 10 are also reported to analytics. Each index has its own try, so one failure does not
    /// skip the rest.
    /// </summary>
    void TransferAchivments()
    {
        for (int i = 0; i < 20; i++)
        {
            try
            {
                if (i != 10)
                {
                    ProfileManager.achivments[i] += levelAchivements[i];
                    if (i == 9)
                    {
                        AnalyticsManager.Instance.ResourceEvent(levelAchivements[i], "Tokens", "Gameplay", "Level_Gain");
                    }
                }
                else
                {
                    ProfileManager.addCoins(levelAchivements[i]);
                    AnalyticsManager.Instance.ResourceEvent(levelAchivements[i], "Coins", "Gameplay", "Level_Gain");
                }
            }
            catch
            {
                Debug.Log("Nesto sa TransferAchivments ne valja.");
            }
        }
        ProfileManager.SaveAchivments();
    }

    /// <summary>
    /// Toggles pause. Pausing saves the running phase and swaps in PhasePause; resuming restores
    /// it, and since phases keep their progress in fields, play continues where it stopped.
    /// </summary>
    public void PauseGame()
    {
        if (!pauseDisabled)
        {
            if (gamePause)
            {
                gamePause = false;
                gamePlayPhase = oldGamePlayPhase;
                menuMgr.CloseMenu(optionsMenu);
            }
            else
            {
                ZenvirixCMS.Instance.StartCMSAction("Pause");
                menuMgr.TempShowMenu(optionsMenu);
                gamePause = true;
                oldGamePlayPhase = gamePlayPhase;
                gamePlayPhase = new GamePlayPhase(PhasePause);
            }
        }
    }

    /// <summary>
    /// Ends the level as a loss on the next frame.
    /// </summary>
    public void ExitGame()
    {
        gamePlayPhase = new GamePlayPhase(PhaseLose);
    }

    /// <summary>
    /// Restarts the level. A restart before the first move is free; otherwise energyCost is
    /// charged, and with too little energy the energy popup opens instead. Teardown returns all
    /// cells to their pools, resets the idle event and flight entries, and clears counters, goals,
    /// enemies and character power. PripremiNivo then rebuilds the board.
    /// </summary>
    public void ResetGame()
    {
        if (numberOfMoves == goalMoves || ProfileManager.subtractAP(energyCost))
        {
            // For analytics, a charge after the run has ended (no moves left or shuffle limit) is
            // reported by level type; a mid-level restart is reported as Restart.
            if (numberOfMoves == 0 || shuffleCounter > 5)
            {
                string levelType = string.Empty;
                if (ProfileManager.starsNumber == 0)
                {
                    levelType = "New_Level";
                }
                else if (ProfileManager.starsNumber < 3)
                {
                    levelType = "New_Star";
                }
                else
                {
                    levelType = "Farm";
                }
                AnalyticsManager.Instance.ResourceEvent(energyCost, "Energy", "Gameplay", levelType);
            }
            else if (numberOfMoves != goalMoves)
            {
                AnalyticsManager.Instance.ResourceEvent(energyCost, "Energy", "Gameplay", "Restart");
            }
            grayPlane.Rewind("GrayPlaneUp");
            grayPlane.Sample();
            gamePause = false;
            gamePlayPhase = new GamePlayPhase(PhaseNewBalls);
            playPhase = 0;
            firstTimeInPhase = true;
            // Unwinds any chain first, so converted cells, bomb visuals and highlights are undone
            // while their cells are still on the board.
            while (chainIndex > -1)
            {
                RemoveFromChain();
            }
            if (chainBonus != 1)
            {
                bonusUI.HideBonus();
            }
            chainBonus = 1;
            counters[0] = new EventPlanner(0, 0, 0, 0);
            flyingBalls[0] = new FlyingStuff(0, 0, Vector3.zero);
            flyingBalls[0].isFinished = true;
            passCounters = false;
            passFlight = false;
            grayScreenCounter = 0;
            for (int i = 0; i < numberOfGoals; i++)
            {
                goalHolders[i].Reset();
                goalHolders[i].UpdateText(goalsQty[i].ToString());
            }
            // Side slots only, using the same parity rule as PripremiNivo.
            for (int row = 0; row < matrixRow - 1; row++)
            {
                for (int col = 1 + row % 2; col < matrixCol - 1; col = col + 2)
                {
                    tmpCellScript = gameMatrix[col, row];
                    if (tmpCellScript != null)
                    {
                        tmpCellScript.ResetCell();
                        sideCellPoolIndex++;
                        sideCellPool[sideCellPoolIndex] = tmpCellScript.gameObject;
                        gameMatrix[col, row] = null;
                    }
                }
            }
            // All main slots including the border, returning every cell PripremiNivo took.
            for (int row = 0; row < matrixRow; row = row + 2)
            {
                for (int col = 0; col < matrixCol; col = col + 2)
                {
                    tmpCellScript = gameMatrix[col, row];
                    if (tmpCellScript != null)
                    {
                        ReturnToPool(col, row);
                    }
                }
            }
            for (int row = matrixRow - 3; row > -1; row = row - 2)
            {
                for (int col = matrixCol - 3; col > 1; col = col - 2)
                {
                    emptyCellMatrix[col, row].bombMarker.enabled = false;
                    emptyCellMatrix[col, row].rewardHolder.SetActive(false);
                    // playFieldAround only accumulates in ProcessField, so it must start again
                    // from 0.
                    emptyCellMatrix[col, row].playFieldAround = 0;
                    emptyCellMatrix[col, row].playFieldHolder.transform.localRotation = Quaternion.identity;
                }
            }
            for (int i = 0; i < numberOfEnemies; i++)
            {
                enemies[i].Restart();
            }
            for (int i = 0; i < 5; i++)
            {
                enemyCells[i].HideCell();
            }
            for (int i = 19; i > -1; i--)
            {
                levelAchivements[i] = 0;
            }
            for (int j = 5; j > 0; j--)
            {
                PWRcur[j] = 0;
                if (characterCells[j] != null)
                {
                    characterCells[j].HideCell();
                }
            }
            for (int i = 0; i < numberOfGoals; i++)
            {
                goalHolders[i].Reset();
                goalCheck[i] = false;
                goalOldQty[i] = 0;
            }
            tutorialCursor.StopTutorialCursor();
            PripremiNivo();
            menuMgr.ShowMenu(topUIMenu);
        }
        else
        {
            menuMgr.TempShowMenu(popUpEnergy);
        }
    }

    /// <summary>
    /// Leaves for the map. It stores a preference flag and, on the loser screen, may start the CMS
    /// "Level" action for players without hideAds from level index 9 on. It releases prepared
    /// characters and any pending unlock, stops all coroutines including the celebrations, and
    /// starts the transition.
    /// </summary>
    public void ExitToMap()
    {
        PreviewLabs.PlayerPrefs.SetString("ShowStart", "false");
        PreviewLabs.PlayerPrefs.Flush();
        if (menuMgr.CurrentMenu.name == "LooserScreen")
        {
            if (!ProfileManager.hideAds && ProfileManager.curLevel >= 9)
            {
                ZenvirixCMS.Instance.StartCMSAction("Level");
            }
        }
        GlobalVariables.showAddWhenShowMap = true;
        ProfileManager.DestroyPreparedChars();
        ProfileManager.characterToUnlock = -1;
        StopAllCoroutines();
        StartCoroutine(GoToMapScreen());
    }

    /// <summary>
    /// Invoked 3 seconds after a hint wobble so PhasePlayerInput shows the hint again.
    /// </summary>
    void ShowHint()
    {
        showHint = true;
    }

    /// <summary>
    /// Sets each character's bar to current power plus the chain's preview; for example, 4
    /// collected plus 3 in the chain with 10 needed shows 0.7. The previewed damage is dmgTheory
    /// summed over colours other than the current enemy's, times chainBonus. With no enemy left the
    /// damage preview is 0.
    /// </summary>
    void UpdateUITheory()
    {
        int tmpN = 0;
        for (int i = 1; i < 6; i++)
        {
            if (PWRid[i] > -1)
            {
                if (PWRtheory[i] > 0)
                {
                    charInfo.SetPercentage(i, (float)(PWRcur[i] + PWRtheory[i]) / PWRneed[i], true);
                }
                else
                {
                    charInfo.SetPercentage(i, (float)PWRcur[i] / PWRneed[i], false);
                }
            }
            else
            {
                charInfo.SetPercentage(i, 0, false);
            }

            if (curentEnemy < numberOfEnemies && enemies[curentEnemy].colorID != i)
            {
                tmpN += dmgTheory[i];
            }
        }
        tmpN = (int)(tmpN * chainBonus);
        charInfo.TheoreticalDamage(tmpN);        
    }

    /// <summary>
    /// Shows the transition and waits 1.8 s, then loads the previous scene, or the map when none
    /// was recorded. Activation is held back until loading reaches 0.9 and the 2.5 s StartMapScreen
    /// timer has fired, so the transition stays up at least that long.
    /// </summary>
    IEnumerator GoToMapScreen()
    {
        startMapScreen = false;
        StartCoroutine("StartMapScreen", 2.5f);
        transitionScreen.gameObject.SetActive(true);
        yield return new WaitForSeconds(1.8f);
        var prevScene = ProfileManager.previousScene;
        if (prevScene == string.Empty)
        {
            prevScene = "MapScene";
        }
        // The next scene sees GameScene as its previous scene.
        ProfileManager.previousScene = "GameScene";
        AsyncOperation async = Application.LoadLevelAsync(prevScene);
        async.allowSceneActivation = false;
        while (async.progress < 0.9f || !startMapScreen)
        {
            transitionScreen.UpdateFillBar(async.progress);
            yield return null;
        }
        transitionScreen.UpdateFillBar(1f);
        transitionScreen.IntroOut(0);
        async.allowSceneActivation = true;
        if (musicFade)
        {
            musicFade.FadeOut(fadeOutTime, true);
        }
    }

    /// <summary>
    /// Timer that allows GoToMapScreen to activate the loaded scene; it is started by name with its
    /// delay.
    /// </summary>
    IEnumerator StartMapScreen(float noSec)
    {
        yield return new WaitForSeconds(noSec);
        if (!startMapScreen)
        {
            startMapScreen = true;
        }
    }

    /// <summary>
    /// Answers the more-moves menu. A positive count is bought with diamonds and replaces the move
    /// count, resuming at PhaseHintSearch; if the purchase fails, the coins popup opens and the
    /// menu stays. Zero or less declines and loses the level.
    /// </summary>
    public void AddMoreMoves(int moves)
    {
        if (moves > 0)
        {
            if (ProfileManager.AddDiamonds(-GlobalVariables.moreMovesCost))
            {
                AudioCenter.instance.PlaySFX(25);
                AnalyticsManager.Instance.ResourceEvent(GlobalVariables.moreMovesCost, "Gems", "Purchase", "More_Moves");
                numberOfMoves = (byte)moves;
                charInfo.UpdateTurns(numberOfMoves);
                playPhase++;
                gamePlayPhase = new GamePlayPhase(PhaseHintSearch);
                firstTimeInPhase = true;
                menuMgr.CloseMenu(moreMovesMenu);
            }
            else
            {
                menuMgr.TempShowMenu(popUpCoinsMenu);
            }
        }
        else
        {
            menuMgr.CloseMenu(moreMovesMenu);
            gamePlayPhase = new GamePlayPhase(PhaseLose);
        }
    }

    /// <summary>
    /// Plays the out-of-moves message and opens the more-moves menu one second later; play is
    /// already paused.
    /// </summary>
    IEnumerator NoMoreMoves()
    {
        AudioCenter.instance.PlaySFX(20);
        uiMessages.NoMoreMoves();
        yield return new WaitForSeconds(1);
        menuMgr.ShowMenuOnTop(moreMovesMenu);
    }

    /// <summary>
    /// Win celebration: analytics, sound, message, particles and zoom. The current enemy dies and
    /// every character celebrates, and after 5 seconds PhaseWin records the result.
    /// </summary>
    IEnumerator LevelWon()
    {
        AnalyticsManager.Instance.LevelFinish(levelForAnalytics, ProfileManager.starsNumber, numberOfMoves);
        AudioCenter.instance.PlaySFX(19);
        uiMessages.Winner();
        winnerParticleSystem.Play();
        thisAnimator.SetTrigger(animatorZoomHash);
        if (curentEnemy < numberOfEnemies)
        {
            enemies[curentEnemy].Die();
        }
        for (int i = 1; i < 6; i++)
        {
            if (charAnimator[i] != null)
            {
                StartCoroutine(CharacterCelebrate(i));
            }
        }
        yield return new WaitForSeconds(5);
        gamePlayPhase = new GamePlayPhase(PhaseWin);
    }

    /// <summary>
    /// Repeats the happy trigger at random intervals of 0.8 to 1.5 s until coroutines are stopped,
    /// as ExitToMap does.
    /// </summary>
    IEnumerator CharacterCelebrate(int characterIndex)
    {
        while (true)
        {
            charAnimator[characterIndex].SetTrigger("Happy");
            yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0.8f, 1.5f));
        }
    }

    /// <summary>
    /// Spawns a particle prefab at a point and adds an auto-destroy component to it.
    /// </summary>
    public void GenerateParticles(Vector3 _position, GameObject _particles)
    {
        GameObject newParticleSystem = Instantiate(_particles);
        newParticleSystem.AddComponent<ParticleSystemAutoDestroy>();
        newParticleSystem.transform.position = _position;
    }

    /// <summary>
    /// Empties the slot at once so the board can refill, and pushes the cell back onto the pool
    /// only after the delay.
    /// </summary>
    IEnumerator ReturnToPoolDelayed(float _delay, int _col, int _row)
    {
        CellScript thisTmpCell = gameMatrix[_col, _row];
        gameMatrix[_col, _row] = null;
        yield return new WaitForSeconds(_delay);
        thisTmpCell.ResetCell();
        mainCellPoolIndex++;
        mainCellPool[mainCellPoolIndex] = thisTmpCell.gameObject;
    }

    /// <summary>
    /// Adds a reward to its levelAchivements index and shows it. ID -1 gives nothing, and ID 10 is
    /// multiplied by lotteryModifier, so 5 with modifier 2 adds 10. Enemy rewards show on the enemy
    /// prize. Others go to the coin (ID 10) or token (ID 9) label, summing while it is visible and
    /// restarting after it was hidden.
    /// </summary>
    void GetResources(int _resourceID, int _resourceAmount, bool _enemy = false)
    {
        if (_resourceID != -1)
        {
            int tmpN = _resourceAmount;
            if (_resourceID == 10)
            {
                tmpN *= lotteryModifier;
            }
            levelAchivements[_resourceID] += tmpN;
            if (_enemy)
            {
                enemyPrizeAmount.text = tmpN.ToString();
                enemyPrize.SetActive(true);

            }
            else
            {
                if (_resourceID == 10)
                {
                    if (coinPrize.activeSelf)
                    {
                        coinPrizeCurrent += tmpN;
                    }
                    else
                    {
                        coinPrizeCurrent = tmpN;
                        coinPrize.SetActive(true);
                    }
                    coinPrizeAmount.text = coinPrizeCurrent.ToString();
                }
                else if (_resourceID == 9)
                {
                    if (tokenPrize.activeSelf)
                    {
                        tokenPrizeCurrent += tmpN;
                    }
                    else
                    {
                        tokenPrizeCurrent = tmpN;
                        tokenPrize.SetActive(true);
                    }
                    tokenPrizeAmount.text = tokenPrizeCurrent.ToString();
                }
            }
        }
    }
}
