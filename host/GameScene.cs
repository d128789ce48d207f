// GameScene (build index 2): the camera with GameSceneScript, the board's table with the cell, empty-cell and
// enemy prefabs, the game canvas with its MenuManager and menus, the transition root, AudioCenter and Music.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds GameScene in code and wires GameSceneScript and the menus to the objects it makes.
	/// The static texts and menus are reset or set during Build; Label and Closer read them, so
	/// both helpers must only run after those lines.
	/// </summary>
	public static class GameScene
	{
		/// <summary>
		/// These names are loaded in order into CellScript.otherSprites, so a sprite's index is its
		/// position here.
		/// </summary>
		static readonly string[] otherSprites = { "KeyLit", "Key", "GemLit", "Gem", "Grab", "CrateOpen", "Crate1", "Crate2", "Crate3",
			"Bomb", "Zub", "Mob", "Disease", "Volcano", "VolcanoStunned", "Ice1", "Ice2", "Ice3" };
		/// <summary>
		/// There are 20 names, loaded in order into achivmentPictures, so an index matches this
		/// list.
		/// </summary>
		static readonly string[] goalSprites = { "GoalEnemy", "GoalRed", "GoalGreen", "GoalBlue", "GoalYellow", "GoalViolet", "GoalCrate",
			"GoalBomb", "GoalGem", "GoalToken", "GoalCoin", "Goal11", "GoalMob", "GoalObstacle", "GoalZub", "GoalDisease", "GoalWall", "Goal17", "Goal18", "GoalOil" };
		/// <summary>
		/// This list collects every Label made while building, including those made by the MapScene
		/// helpers it is passed to, and ends as g.allTexts.
		/// </summary>
		static List<Text> texts;
		static MenuManager menus;

		public static void Build()
		{
			// A fresh list on each Build keeps texts from an earlier build out of this one.
			texts = new List<Text>();
			GameObject cam = Make.Obj("Main Camera");
			cam.tag = "MainCamera";
			// The camera sits 10 units back and 2.6 below the table's origin.
			cam.transform.position = new Vector3(0, -2.6f, -10);
			cam.AddComponent<Camera>();
			cam.AddComponent<Animator>();
			GameSceneScript g = cam.AddComponent<GameSceneScript>();

			// the board: table at the origin, so table-local and world positions agree
			g.gameTableRoot = Make.Obj("GameTable");
			g.premadeMainCell = CellPrefab();
			g.premadeEmptyCell = EmptyCellPrefab();
			// The chain link is a child of the table with its LineRenderer off, and serves as the
			// template for links.
			GameObject link = Make.Obj("ChainLink", g.gameTableRoot.transform);
			link.AddComponent<LineRenderer>().enabled = false;
			g.premadeChainLink = link;
			// There are four link colours: white, yellow, orange and red.
			g.premadeChainLinkColors = new[] { Color.white, Color.yellow, new Color(1, 0.5f, 0), Color.red };
			g.grayPlane = Make.Obj("GrayPlane").AddComponent<Animation>();
			g.grayPlane.playAutomatically = false;
			g.grayPlane.AddClip("GrayPlaneUp", 0.2f);
			g.grayPlane.AddClip("GrayPlaneDown", 0.2f);
			g.tutorialCursor = Make.Obj("TutorialCursor", g.gameTableRoot.transform).AddComponent<TutorialCursorScript>();
			g.tutorialCursor.tutorialCursorSprite = Make.Obj("Cursor", g.tutorialCursor.transform);
			g.tutorialCursor.tutorialCursorSprite.AddComponent<SpriteRenderer>().sprite = Make.Sprite("TutorialCursor");
			Make.Add<Animation>(g.tutorialCursor.tutorialCursorSprite, a => { a.playAutomatically = false; a.AddClip("TutorialOut", 0.3f); });
			g.tutorialCursor.cursorSpeed = 1.5f;
			g.tutorialCursor.cursorDelay = 0.5f;
			g.tutorialCursor.cursorPause = 0.5f;

			// characters stand below the board; balls fly to the enemy above it
			g.premadeCharacters = new GameObject[6];
			// Both particle arrays have six slots, one per character slot.
			g.parentParticle = new ParticleSystem[6];
			g.elementParticle = new ParticleSystem[6];
			for (int i = 0; i < 6; i++)
			{
				g.premadeCharacters[i] = Make.Obj("CharacterSlot" + i);
				// The slots sit at y = -6.6 with x = -3.9 + 1.3 × i, giving -3.9, -2.6, -1.3, 0,
				// 1.3 and 2.6.
				g.premadeCharacters[i].transform.position = new Vector3(-3.9f + 1.3f * i, -6.6f, 0);
				// The Charge particles don't play on awake, and each slot's Elements effect is
				// nested under its Charge effect.
				g.parentParticle[i] = Make.Particles("Charge", g.premadeCharacters[i].transform, 0.5f, false);
				g.elementParticle[i] = Make.Particles("Elements", g.parentParticle[i].transform, 0.5f, false);
			}
			g.activeCharOffset = 0.5f;
			g.premadeEnemyPosition = Make.Obj("EnemyPosition");
			g.premadeEnemyPosition.transform.position = new Vector3(0, 2.2f, 0);
			g.enemyMapRoot = Make.Obj("EnemyMap");
			// The enemy position and the enemy map root share the point (0, 2.2).
			g.enemyMapRoot.transform.position = new Vector3(0, 2.2f, 0);
			g.enemyMapRoot.AddComponent<EnemyCameraScript>();
			g.premadeEnemy = EnemyPrefab();
			g.enemiesOffset = 4;
			g.sideCellBreakParticles = Fx("WallBreak");
			g.sideCellDestroyParticles = Fx("WallDestroy");
			g.immuneWarningParticles = Fx("ImmuneWarning");
			g.winnerParticleSystem = Make.Particles("WinnerParticles", null, 2, false);
			g.achivmentPictures = new Sprite[goalSprites.Length];
			for (int i = 0; i < goalSprites.Length; i++) g.achivmentPictures[i] = Make.Sprite(goalSprites[i]);

			// the canvas and its menus
			GameObject canvas = Make.UI("GameSceneCanvas", null, 720, 1280);
			canvas.AddComponent<Canvas>();
			menus = canvas.AddComponent<MenuManager>();
			g.menuMgr = menus;
			Transform c = canvas.transform;

			GameObject intro = Make.Menu("LevelIntro", c);
			// Two seconds into the open clip, the menu calls StartNextMenu.
			intro.GetComponent<Animator>().AddEvent("IsOpen=true", 2, "StartNextMenu");
			intro.AddComponent<LevelStartScript>().mainScript = g;
			Label("Goals", intro.transform);
			g.introHorizontalPlacer = Make.UI("IntroGoals", intro.transform);
			g.premadeIntroGoalHolder = Make.Prefab("IntroGoal");
			Make.Add<LevelIntroGoalHolderScript>(g.premadeIntroGoalHolder, h => { h.goalSprite = Make.Image("Icon", h.transform); h.goalText = Make.Text("Count", h.transform); });
			g.gameStartMenu = intro.GetComponent<Menu>();
			// The manager's intro menu and the game's start menu are the same Menu.
			menus.IntroMenu = g.gameStartMenu;

			g.topUIMenu = TopUI(g, c);
			// The top UI is the menu the manager treats as taking mouse input.
			menus.mouseEnabledMenu = g.topUIMenu;

			// The wheel is made first because the winner screen's Continue button passes it to
			// ShowMenu.
			Menu wheel = MenuOf("WheelOfFortune", c, "Wheel", g, "ExitToMap");
			g.winerScreen = MenuOf("WinnerScreen 1", c, "Winner");
			Btn("Continue", g.winerScreen.transform, menus, "ShowMenu", wheel);
			Make.Add<PopUpUnlockChar>(Make.UI("UnlockedCharacter", g.winerScreen.transform), u => { u.characterHolder = Make.UI("CharacterHolder", u.transform); u.characterName = Make.Text("CharacterName", u.transform); u.resizeCharacterPrefab = 1; });
			// The loser screen's first button is named and labelled Restart and calls ResetGame.
			g.loserScreen = MenuOf("LooserScreen", c, "Looser", g, "ResetGame", "Restart");
			Btn("ExitToMap", g.loserScreen.transform, g, "ExitToMap");

			g.moreMovesMenu = MenuOf("MoreMovesMenu", c, "MoreMoves");
			Make.Add<MoreMovesMenu>(g.moreMovesMenu.gameObject, m => { m.moreMovesCost = Make.Text("Cost", m.transform); m.numOfEnergies = Make.Text("EnergyLeft", m.transform); });
			// Buy passes 5 to AddMoreMoves and No passes 0.
			Btn("Buy", g.moreMovesMenu.transform, g, "AddMoreMoves", 5);
			Btn("No", g.moreMovesMenu.transform, g, "AddMoreMoves", 0);

			// The gems pop-up is made before the coins pop-up, which takes it as an argument; the
			// coins pop-up is in turn passed to the energy pop-up.
			PopUpGemsMenu gems = MapScene.GemsPopUp(c, texts);
			PopUpCoinsScript coins = MapScene.CoinsPopUp(c, texts, menus, gems);
			coins.coinsGainPlaceHolder = coins.transform;
			coins.coinsGainParticles = Fx("CoinsGain");
			g.popUpCoinsMenu = coins.GetComponent<Menu>();
			PopUpEnergyScript energy = MapScene.EnergyPopUp(c, texts, menus, coins, p =>
			{
				p.watchVideo = Make.UI("WatchVideo", p.transform);
				// The Cost text is a child of the FullEnergy button, which sits under WatchVideo.
				p.energyFullCost = Make.Text("Cost", Btn("FullEnergy", p.watchVideo.transform, p, "FullEnergy").transform);
			});
			// Both particle holders are the pop-up's own transform.
			energy.energyGainHolder = energy.coinsSpentHolder = energy.transform;
			energy.energyGainParticles = Fx("EnergyGain");
			energy.coinsSpentParticles = Fx("CoinsSpent");
			g.popUpEnergy = energy.GetComponent<Menu>();
			// The pause menu's first button is named Resume and calls PauseGame.
			g.optionsMenu = MenuOf("PauseMenu", c, "Pause", g, "PauseGame", "Resume");
			Btn("Restart", g.optionsMenu.transform, g, "ResetGame");
			Btn("Exit", g.optionsMenu.transform, g, "ExitGame");
			Make.Add<PopUpOptions>(g.optionsMenu.gameObject, p =>
			{
				p.energyText = Make.Text("EnergyNow", p.transform);
				p.energyCost = Make.Text("LevelCost", p.transform);
				Text[] parts = MapScene.OptionsParts(p);
				// allTexts holds four texts: Energy followed by the first three parts OptionsParts
				// returns.
				p.allTexts = new[] { Make.Text("Energy", p.transform), parts[0], parts[1], parts[2] };
				p.energyParticlesHolder = p.transform;
				p.energyGainParticles = Fx("EnergyGain");
				p.energySpendParticles = Fx("EnergySpend");
			});
			g.helperMenu = MenuOf("HelpMenu", c, "Help");
			Make.Add<HelpScreen>(g.helperMenu.gameObject, h =>
			{
				h.helpText = Make.Text("HelpText", h.transform);
				// Closer reuses one CloseMenu per menu, so both help buttons call CloseSetMenu on
				// the same component.
				h.characterButton = Btn("Characters", h.transform, Closer(g.helperMenu), "CloseSetMenu").gameObject;
				h.normalButton = Btn("OK", h.transform, Closer(g.helperMenu), "CloseSetMenu").gameObject;
			});
			// The energy, coins and gems pop-ups each get a Close button wired through their own
			// CloseMenu.
			foreach (Menu m in new[] { g.popUpEnergy, g.popUpCoinsMenu, gems.GetComponent<Menu>() }) Btn("Close", m.transform, Closer(m), "CloseSetMenu");

			GameObject messages = Make.UI("Messages", c);
			messages.AddComponent<Image>();
			g.uiMessages = Make.Add<GameSceneMessages>(messages, m =>
			{
				// The three messages are Labels, so they also join the translated texts.
				m.winnerMessage = Label("Winner", messages.transform).gameObject;
				m.noMoreMovesMessage = Label("NoMoreMoves", messages.transform).gameObject;
				m.shuffleMessage = Label("Shuffle", messages.transform).gameObject;
			});
			g.bonusUI = Make.Add<BonusInfoScript>(Make.UI("Bonus", c), b =>
			{
				Make.Add<Animation>(b.gameObject, a => { a.playAutomatically = false; a.AddClip("BonusShow", 0.3f); a.AddClip("BonusHide", 0.3f); });
				b.animShow = "BonusShow";
				b.animHide = "BonusHide";
				// There are three multiplier sprites.
				b.bonusSprites = new[] { Make.Sprite("Bonus1.2"), Make.Sprite("Bonus1.5"), Make.Sprite("Bonus2") };
				b.multiplierImage = Make.Image("Multiplier", b.transform);
			});
			g.transitionScreen = Transition();
			Make.Obj("OpenIABGoogleInappManager").AddComponent<OpenIABGoogleInappManager>();

			GameObject audio = Make.Obj("AudioCenter");
			AudioCenter center = audio.AddComponent<AudioCenter>();
			// There are 33 sounds. Each one is its own child object, Sfx0 to Sfx32, holding a
			// silent 0.3-second clip.
			center.sound = new Sounds[33];
			for (int i = 0; i < center.sound.Length; i++)
				center.sound[i] = new Sounds { soundSource = Make.Audio(Make.Obj("Sfx" + i, audio.transform), "Sfx" + i, 0.3f) };
			GameObject music = Make.Obj("Music");
			// Make.Clip makes a new clip on each call, so this looping source's clip is a separate
			// object from levelMusic[0], even though both are named LevelMusic0.
			Make.Audio(music, "LevelMusic0", 60).loop = true;
			music.AddComponent<MusicSourceScript>().awakeFadeInTime = 1;
			g.levelMusic = new[] { Make.Clip("LevelMusic0", 60), Make.Clip("LevelMusic1", 60) };
			g.fadeOutTime = 1;
			// This is a snapshot taken at the end of Build; a Label made after it would not be
			// part of g.allTexts.
			g.allTexts = texts.ToArray();
		}

		/// <summary>The top UI (the menu that takes the board's input): goals, moves, characters' charge, enemy health, prizes, pause.</summary>
		static Menu TopUI(GameSceneScript g, Transform c)
		{
			// Make.Menu makes the object inactive by default.
			GameObject top = Make.Menu("TopUI", c);
			Transform t = top.transform;
			Label("Goals", t);
			g.goalsListUI = Make.UI("GoalsList", t);
			g.premadeGoalHolder = Make.Prefab("Goal");
			g.premadeGoalHolder.AddComponent<RectTransform>();
			// At 0.3 seconds into the Check clip, the holder calls ShootParticles.
			g.premadeGoalHolder.AddComponent<Animator>().AddEvent("Check", 0.3f, "ShootParticles");
			Make.Add<GoalHolderScript>(g.premadeGoalHolder, h =>
			{
				h.goalSprite = Make.Image("Icon", h.transform);
				h.goalText = Make.Text("Left", h.transform);
				h.goalCheckParticles = Make.Particles("Checked", h.transform, 0.5f, false);
			});
			Label("Moves", t);
			Btn("Pause", t, g, "PauseGame");
			CharacterInfoScript ci = Make.UI("CharacterInfo", t).AddComponent<CharacterInfoScript>();
			g.charInfo = ci;
			ci.uiTurns = Make.Text("MovesLeft", ci.transform);
			ci.powerUps = new GameObject[6];
			ci.colorBase = new Image[6];
			ci.colorHL = new Image[6];
			for (int i = 0; i < 6; i++)
			{
				Transform slot = Make.UI("Color" + i, ci.transform).transform;
				ci.colorBase[i] = Make.Image("Character", slot);
				ci.colorHL[i] = Make.Image("Charge", slot);
				// The charge image is Filled, so its fill amount can show how full a character's
				// charge is.
				ci.colorHL[i].type = Image.Type.Filled;
				ci.powerUps[i] = Make.UI("PowerUpReady", slot);
			}
			ci.spriteScale = 100;
			ci.bonusFillParticles = Fx("ChargeFull");
			ci.uiHealthHolder = Make.UI("EnemyHealth", ci.transform);
			ci.uiEnemyHealth = Make.Text("Health", ci.uiHealthHolder.transform);
			ci.uiEnemyCurHealth = Make.Image("HealthBar", ci.uiHealthHolder.transform, Make.Sprite("HealthBar"));
			ci.uiEnemyTheoryHealth = Make.Image("HealthAfterChain", ci.uiHealthHolder.transform, Make.Sprite("HealthAfterChain"));
			ci.immunityHolder = Make.UI("Immunity", ci.uiHealthHolder.transform);
			ci.immunityImage = Make.Image("ImmuneTo", ci.immunityHolder.transform);
			// The prefab gets six immunity sprites, Immune0 to Immune5.
			ci.immunitySprites = Make.Sprites("Immune", 6);
			// Each prize's Amount text is written straight into its GameSceneScript field through
			// the out parameter.
			g.enemyPrize = Prize("EnemyPrize", t, out g.enemyPrizeAmount);
			g.coinPrize = Prize("CoinPrize", t, out g.coinPrizeAmount);
			g.tokenPrize = Prize("TokenPrize", t, out g.tokenPrizeAmount);
			return top.GetComponent<Menu>();
		}

		static GameObject Prize(string name, Transform parent, out Text amount)
		{
			// The prize starts inactive and is 100 by 100.
			GameObject p = Make.UI(name, parent, 100, 100, false);
			Make.Image("Icon", p.transform, Make.Sprite(name));
			amount = Make.Text("Amount", p.transform);
			// the prefab's short clip plays as it shows and ends by hiding it
			p.AddComponent<DisableObject>();
			Animation a = p.AddComponent<Animation>();
			a.AddClip("PrizeShow", 1);
			// The event sits at the 1-second end of the 1-second clip, so Disable on DisableObject
			// runs as the clip finishes.
			a.AddEvent("PrizeShow", 1, "Disable");
			return p;
		}

		/// <summary>The game's transition root: shown on the way out, it keeps itself through the load, IntroOut ends in DeleteSelf.</summary>
		static TransitionScript Transition()
		{
			// The root starts inactive with no parent, and is passed to LoadingScreen as both of
			// its first two arguments.
			GameObject root = Make.UI("TransitionCanvas", null, 720, 1280, false);
			root.AddComponent<Canvas>();
			root.AddComponent<Animator>();
			TransitionScript t = MapScene.LoadingScreen(root, root, null);
			t.allTexts = new[] { Make.Text("Loading", root.transform), Make.Text("Tips", root.transform) };
			return t;
		}

		/// <summary>A menu with its title text (a language key) and, if given, a first button.</summary>
		static Menu MenuOf(string name, Transform parent, string title, Object target = null, string method = null, string button = null)
		{
			// With no target, no button is made. With a target, the button's name and label
			// default to the method name.
			GameObject m = Make.Menu(name, parent);
			Label(title, m.transform);
			if (target != null) Btn(button ?? method, m.transform, target, method);
			return m.GetComponent<Menu>();
		}

		static CloseMenu Closer(Menu m)
		{
			CloseMenu close = m.GetComponent<CloseMenu>();
			// An existing CloseMenu is reused rather than adding a second one, and its menu and
			// manager are set again on every call.
			if (close == null) close = m.gameObject.AddComponent<CloseMenu>();
			close.menuMgr = menus;
			close.menu = m;
			return close;
		}

		/// <summary>A text whose name is its language key (ChangeTexts fills it).</summary>
		static Text Label(string key, Transform parent) { return Make.Label(key, parent, texts); }

		static Button Btn(string name, Transform parent, Object target, string method, object argument = null)
		{
			// The button gets a child Label of the same name, so its caption also joins the
			// translated texts.
			Button b = Make.Button(name, parent, target, method, argument);
			Label(name, b.transform);
			return b;
		}

		/// <summary>A particle effect prefab (Instantiate copies it; it ends after half a second).</summary>
		static GameObject Fx(string role) { return Make.ParticlesPrefab(role, 0.5f); }

		static SpriteRenderer Renderer(string name, Transform parent, bool enabled = true)
		{
			SpriteRenderer r = Make.Obj(name, parent).AddComponent<SpriteRenderer>();
			// Passing false leaves the renderer off until a script turns it on.
			r.enabled = enabled;
			return r;
		}

		/// <summary>A board cell: CellScript on the root (thisObject), its pivot with the body (and its clips), grab and cover sprites.</summary>
		static GameObject CellPrefab()
		{
			GameObject root = Make.Prefab("MainCell");
			CellScript c = root.AddComponent<CellScript>();
			c.thisObject = root;
			c.mainCell = Make.Obj("Pivot", root.transform);
			// The body renderer starts disabled and carries the cell's seven clips.
			c.osnovniOblik = Renderer("Body", c.mainCell.transform, false);
			Animation a = c.osnovniOblik.gameObject.AddComponent<Animation>();
			a.playAutomatically = false;
			foreach (string clip in new[] { "ElementsFall_1", "ElementsFall_2", "ElementsFall_3", "ElementsSelect", "ElementsGo", "ElementJumpIn", "ElementsPickUp" })
				a.AddClip(clip, 0.25f);
			c.layer1Sprite = Renderer("Grab", c.mainCell.transform, false);
			c.layer2Sprite = Renderer("Cover", c.mainCell.transform, false);
			c.particleHolder = Make.Obj("Particles", c.mainCell.transform).transform;
			c.hintDelays = 0.1f;
			// The cell gets 51 ball sprites, Ball0 to Ball50.
			c.usedSprites = Make.Sprites("Ball", 51);
			c.otherSprites = new Sprite[otherSprites.Length];
			for (int i = 0; i < otherSprites.Length; i++) c.otherSprites[i] = Make.Sprite(otherSprites[i]);
			c.environmentStyle1 = Make.Sprites("Tree", 3);
			c.verticalHedgeStyle1 = Make.Sprites("Hedge", 2);
			c.obstacleStyle1 = Make.Sprites("Obstacle", 3);
			c.sideCellsStyle1 = Make.Sprites("Wall", 9);
			// Both tree sizes are scaled within 0.9 to 1.1.
			c.bigTreeScaleMin = 0.9f; c.bigTreeScaleMax = 1.1f;
			c.medTreeScaleMin = 0.9f; c.medTreeScaleMax = 1.1f;
			return root;
		}

		/// <summary>A playable square: EmptyCellScript with its box (touch) and circle (while drawing) colliders on the root.</summary>
		static GameObject EmptyCellPrefab()
		{
			GameObject root = Make.Prefab("EmptyCell");
			EmptyCellScript e = root.AddComponent<EmptyCellScript>();
			e.touchBoxTriger = root.AddComponent<BoxCollider2D>();
			e.touchCircleTriger = root.AddComponent<CircleCollider2D>();
			// The circle has radius 0.35 and starts off; only the box collider is on at first.
			e.touchCircleTriger.radius = 0.35f;
			e.touchCircleTriger.enabled = false;
			e.playFieldHolder = Renderer("Field", root.transform);
			e.playFieldSprites = Make.Sprites("Field", 15);
			// There are two alternating checker colours.
			e.checkerColor = new[] { new Color(0.8f, 0.9f, 0.7f), new Color(0.7f, 0.8f, 0.6f) };
			e.oilSprite = Renderer("Oil", root.transform, false);
			e.oilSprites = Make.Sprites("Oil", 16);
			e.bombMarker = Renderer("BombMarker", root.transform, false);
			e.bombMarker.sprite = Make.Sprite("BombMarker");
			// The reward holder starts inactive.
			e.rewardHolder = Make.Obj("Reward", root.transform, false);
			e.particleHolder = Make.Obj("Particles", root.transform).transform;
			// Fx returns the prefab's root object, and the ParticleSystem sits on that root, so
			// GetComponent finds it there.
			e.particleCollect = Fx("Collect").GetComponent<ParticleSystem>();
			e.particleGetElement = Fx("GetElement").GetComponent<ParticleSystem>();
			e.particleCoruptKill = Fx("DiseaseKill").GetComponent<ParticleSystem>();
			e.particleHitMark = Fx("HitMark").GetComponent<ParticleSystem>();
			e.particleGetResource = Fx("GetResource").GetComponent<ParticleSystem>();
			e.particleKill = Fx("Kill").GetComponent<ParticleSystem>();
			e.particleOilClean = Fx("OilClean").GetComponent<ParticleSystem>();
			e.particleGiftLessen = Fx("CrateHit").GetComponent<ParticleSystem>();
			e.particleGiftOpen = Fx("CrateOpen").GetComponent<ParticleSystem>();
			e.particleCorruptSpawn = Fx("DiseaseSpawn").GetComponent<ParticleSystem>();
			e.particleRemoveObstacle = Fx("ObstacleHit").GetComponent<ParticleSystem>();
			e.particleRemoveIce = Fx("IceBreak").GetComponent<ParticleSystem>();
			return root;
		}

		/// <summary>The enemy: EnemyScript and a look per enemy ID (an Animator whose Killed, Hit and Attack call GameEnemy, and the four limits).</summary>
		static GameObject EnemyPrefab()
		{
			string[] looks = { "Enemy", "Bull", "Skeleton", "ZubThrower", "Freezer", "MobThrower" };
			GameObject root = Make.Prefab("Enemy");
			EnemyScript e = root.AddComponent<EnemyScript>();
			e.enemyLooks = new GameObject[looks.Length];
			for (int i = 0; i < looks.Length; i++)
			{
				GameObject look = Make.Prefab(looks[i]);
				// Each look gets a 32-pixel placeholder sprite named after it.
				look.AddComponent<SpriteRenderer>().sprite = Make.Sprite(looks[i], 32);
				Animator a = look.AddComponent<Animator>();
				// The Killed clip calls Die at 0.2 seconds and Explode at 0.6 seconds.
				a.AddEvent("Killed", 0.2f, "Die");
				a.AddEvent("Killed", 0.6f, "Explode");
				a.AddEvent("Hit", 0.1f, "Ugh");
				a.AddEvent("Attack", 0.1f, "Laugh");
				look.AddComponent<GameEnemy>();
				string[] limits = { "TopLimit", "BottomLimit", "LeftLimit", "RightLimit" };
				// The four limits are 0.8 units above, below, left and right of the look's centre,
				// at z = -1.
				Vector3[] at = { new Vector3(0, 0.8f, -1), new Vector3(0, -0.8f, -1), new Vector3(-0.8f, 0, -1), new Vector3(0.8f, 0, -1) };
				for (int k = 0; k < 4; k++) Make.Obj(limits[k], look.transform).transform.localPosition = at[k];
				e.enemyLooks[i] = look;
			}
			e.enemyHitParticles = Fx("EnemyHit");
			e.enemyKilledParticles = Fx("EnemyKilled");
			return root;
		}
	}
}
