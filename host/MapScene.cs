// MapScene (build index 1): the map with its 200 levels, the HUD, the help screen, the daily-reward, rate and
// coming-soon pop-ups, the quit question, the map's sounds and music. The characters, shop, start-level and
// options parts are added by the partial hooks at the end of Build (other files).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class MapScene
	{
		/// <summary>What the hooks get to add their menus to the map.</summary>
		public class MapContext
		{
			public Transform canvas;				// "Canvas": menus and pop-ups go under it
			public MenuManager menuMgr;				// on Canvas
			public MapScript map;					// MapCanvas/MapHolder; hooks set map.startLevelMenu, map.transitionMenu
			public Menu mapUI;						// the HUD (Canvas/MapUI): hooks add their buttons under it
			public Transform transitionRoot;		// "TransitionCanvas2": the map's transition menu goes under it
			public Button helpCharacterButton;		// help screen's "Characters" button: calls MapScript.CloseHelp; AddCharacters adds the opening of CharactersMenu
			public Camera uiCam;
			public List<GameObject> disabledObjects = new List<GameObject>();	// MenuManager.disabledObjects ([9] map bottom, [10] story); hooks append
			public List<Text> texts = new List<Text>();							// MapScript.allTexts (translated by the Text's name); hooks append
			public List<string> sounds = new List<string>();					// AudioCenter.sound roles, built after the hooks
			public Menu popUpEnergy;				// Canvas/PopUpEnergy (AddShop): the start pop-up opens it when energy is short

			/// <summary>The AudioCenter index of a sound, added to the map's sounds if new.</summary>
			public int Sfx(string role)
			{
				if (!sounds.Contains(role)) sounds.Add(role);
				return sounds.IndexOf(role);
			}

			/// <summary>A text translated by its name (a key of the language files).</summary>
			public Text Label(string key, Transform parent) { return Make.Label(key, parent, texts); }
		}

		static partial void AddStartLevel(MapContext c);
		static partial void AddCharacters(MapContext c);
		static partial void AddShop(MapContext c);
		static partial void AddOptions(MapContext c);

		public const int LevelCount = 200;
		const float Spacing = 160, FirstLevelY = 300;	// canvas pixels; MapCanvas has scale 0.01

		public static void Build()
		{
			MapContext c = new MapContext();
			c.Sfx("Button");		// index 0: QuitManager's back sound
			Camera cam = Make.Obj("Main Camera").AddComponent<Camera>();
			cam.tag = "MainCamera";
			c.uiCam = cam;

			GameObject canvas = Make.UI("Canvas", null, 720, 1280);
			canvas.AddComponent<Canvas>();
			c.canvas = canvas.transform;
			c.menuMgr = canvas.AddComponent<MenuManager>();
			GameObject transition = Make.UI("TransitionCanvas2", null, 720, 1280);
			transition.AddComponent<Canvas>();
			c.transitionRoot = transition.transform;

			c.map = BuildMap(c);
			BuildMapUI(c);
			BuildPopUps(c);
			BuildQuitQuestion(c);

			GameObject music = Make.Obj("MusicMap");
			Make.Audio(music, "MapMusic", 120).loop = true;
			music.AddComponent<MusicSourceScript>().awakeFadeInTime = 1;

			// each part after those it uses: the start pop-up opens the shop's energy pop-up, the options give every button its sound
			AddCharacters(c);
			AddShop(c);
			AddStartLevel(c);
			AddOptions(c);

			c.menuMgr.disabledObjects = c.disabledObjects.ToArray();
			c.map.allTexts = c.texts.ToArray();
			AudioCenter audio = Make.Obj("AudioCenter").AddComponent<AudioCenter>();
			audio.sound = new Sounds[c.sounds.Count];
			for (int i = 0; i < c.sounds.Count; i++)
				audio.sound[i] = new Sounds { soundSource = Make.Audio(Make.Obj("Sfx" + c.sounds[i], audio.transform), c.sounds[i]) };
		}

		/// <summary>A plain object at a canvas position.</summary>
		static Transform At(string name, Transform parent, float x, float y)
		{
			Transform t = Make.UI(name, parent, 10, 10).transform;
			t.localPosition = new Vector3(x, y, 0);
			return t;
		}

		static Vector2 LevelPosition(int id)
		{
			if (id <= 100) return new Vector2(id % 2 == 0 ? 480 : 240, FirstLevelY + (id - 1) * Spacing);
			if (id < LevelCount) return new Vector2(id < LevelCount - 1 ? 620 : 340, FirstLevelY + (BonusBeside(id) - 1) * Spacing);	// a bonus level beside its main level (101 beside 3)
			return new Vector2(360, FirstLevelY + 100 * Spacing);
		}

		/// <summary>The main level that a bonus level sits beside and that enables it (199 on the left of 100).</summary>
		static int BonusBeside(int id) { return Mathf.Min(id - 98, 100); }

		static MapScript BuildMap(MapContext c)
		{
			GameObject mapCanvas = Make.UI("MapCanvas", null, 720, 1280);
			mapCanvas.AddComponent<Canvas>();
			mapCanvas.transform.localScale = new Vector3(0.01f, 0.01f, 1);
			GameObject holder = Make.UI("MapHolder", mapCanvas.transform, 720, 1280);
			holder.AddComponent<Image>().sprite = Make.Sprite("MapBackground");
			MapScript map = holder.AddComponent<MapScript>();
			map.mapCanvas = mapCanvas.AddComponent<CanvasGroup>();
			map.uiCam = c.uiCam;
			map.menuMgr = c.menuMgr;

			// the screen's band (fixed) and the map's ends (moving with it), in canvas pixels
			map.dragStart = At("DragStart", mapCanvas.transform, 360, -100);
			map.dragEnd = At("DragEnd", mapCanvas.transform, 360, 1380);
			map.levelAnimationStart = At("LevelAnimationStart", mapCanvas.transform, 360, -100);
			map.levelAnimationEnd = At("LevelAnimationEnd", mapCanvas.transform, 360, 1380);
			map.gotoHelper = At("GotoHelper", mapCanvas.transform, 360, 640);
			map.mapStart = At("MapStart", holder.transform, 360, -100);
			map.mapEnd = At("MapEnd", holder.transform, 360, 1380);
			map.levelOffset = 4;
			map.targetSensitivity = 0.01f;
			map.elasticity = 3;
			map.smoothTime = 0.15f;
			map.speedTreshold = 0.05f;
			map.transferMomentumToSpeed = 0.5f;
			map.levelActivateTime = 1;
			map.levelAddStarTime = 1;
			map.fadeOutTime = 1;
			map.unlockNewLevelSFX = c.Sfx("UnlockLevel");
			map.atlasTexture = new Texture2D(256, 256) { name = "CharacterAtlas" };
			map.levelStyles = Make.Sprites("LevelStyle", 4);

			Transform levels = Make.UI("Levels", holder.transform, 720, 1280).transform;
			map.levels = new LevelScript[LevelCount];
			for (int id = 1; id <= LevelCount; id++)
			{
				Vector2 p = LevelPosition(id);
				LevelScript l = At("Level" + id, levels, p.x, p.y).gameObject.AddComponent<LevelScript>();
				l.levelID = id.ToString();
				l.levelStyle = (LevelStyle)((id - 1) / 50 % 4);
				l.level = 1 + (id - 1) / 10;
				map.levels[id - 1] = l;
			}
			// normal play: 1..100 in a chain, 100 unlocks the coming-soon level 200; the main level beside a bonus level enables it
			for (int i = 0; i < 100; i++)
				map.levels[i].activateLevel = new[] { map.levels[i < 99 ? i + 1 : LevelCount - 1] };
			for (int id = 101; id < LevelCount; id++)
			{
				LevelScript main = map.levels[BonusBeside(id) - 1];
				main.enableBonusForLevel = new List<LevelScript>(main.enableBonusForLevel) { map.levels[id - 1] }.ToArray();
			}
			for (int i = 0; i < 10; i++)
			{
				LevelScript l = map.levels[i];
				GameObject filth = Make.Image("Filth", l.transform, Make.Sprite("Filth")).gameObject;
				filth.transform.localPosition = new Vector3(-90, 40, 0);
				GameObject flowers = Make.Image("Flowers", l.transform, Make.Sprite("Flowers"), false).gameObject;
				flowers.transform.localPosition = new Vector3(-90, 40, 0);
				l.filthCleaned = new[] { filth };
				l.flowerPlanted = new[] { flowers };
			}
			// the first win of a main level unlocks a character: the fox at 3, the dragon at 6, then one colour after another
			int[] unlockedAt = { 0, 9, 12, 15, 18, 3, 25, 32, 40, 48, 6, 60, 72, 85, 100 };	// by character
			for (int ch = 1; ch < unlockedAt.Length; ch++) map.levels[unlockedAt[ch] - 1].characterToUnlock = ch;
			map.levels[1].helpAfterLevelID = 1;
			// characters that come to the map: the frog after level 2 (it leaves after 6), the fox after 3, the dragon after 6
			map.levels[1].activateCharacterOnMap = CharacterSpot("Frog0", map.levels[1], holder.transform);
			map.levels[2].activateCharacterOnMap = CharacterSpot("Fox0", map.levels[2], holder.transform);
			map.levels[5].activateCharacterOnMap = CharacterSpot("Dragon0", map.levels[5], holder.transform);
			map.levels[5].deactivateCharacterOnMap = map.levels[1].activateCharacterOnMap;

			// the pool of level graphics (copies of an inactive template) and the level-activate animation
			Transform pool = Make.UI("LevelPool", holder.transform, 10, 10).transform;
			map.levelPrefab = LevelGraphic(pool);
			map.numberOfObjectsInPool = 24;
			c.disabledObjects.Add(map.levelPrefab);
			Transform activate = At("LevelActivate", holder.transform, 360, -600);
			Animation anim = activate.gameObject.AddComponent<Animation>();
			anim.playAutomatically = false;
			anim.AddClip("LevelActivate", 1);
			map.levelActivatePrefab = activate;
			map.levelActivateStyle = Make.Image("Style", activate, Make.Sprite("LevelStyle0"));
			map.levelActivateText = Make.Text("Number", activate);

			// the first run's intro: the enemy hits the tiger, the tiger falls
			map.introEnemy = Make.Image("IntroEnemy", holder.transform, Make.Sprite("IntroEnemy")).gameObject;
			map.introEnemy.transform.localPosition = new Vector3(500, 500, 0);
			map.introEnemy.AddComponent<Animator>().AddEvent("start", 1, "TigerHit");
			map.introEnemy.AddComponent<IntroEnemy>().mapScr = map;
			map.introTiger = Make.Image("IntroTiger", holder.transform, Make.Sprite("IntroTiger")).gameObject;
			map.introTiger.transform.localPosition = new Vector3(300, 450, 0);
			map.introTiger.AddComponent<Animator>().AddEvent("hit", 1, "TigerDown");
			map.introTiger.AddComponent<IntroTiger>().mapScr = map;

			map.particlesLevelWon = Make.ParticlesPrefab("LevelWonParticles").GetComponent<ParticleSystem>();
			map.particlesClearFilth = Make.ParticlesPrefab("ClearFilthParticles");
			map.particlesPlantFlowers = Make.ParticlesPrefab("PlantFlowersParticles");
			map.delayForClearParticles = 0.5f;
			map.delayClearAfterParticles = 0.5f;
			map.delayForFlowerParticles = 1;
			map.delayFlowerAfterParticles = 0.5f;
			return map;
		}

		static CharactersOnMap CharacterSpot(string character, LevelScript near, Transform holder)
		{
			Transform t = At("CharacterOnMap" + character, holder, near.transform.localPosition.x + 110, near.transform.localPosition.y + 60);
			CharactersOnMap s = t.gameObject.AddComponent<CharactersOnMap>();
			s.characterName = character;
			return s;
		}

		/// <summary>The level graphic template: style, number, stars, bonus look, appear and star clips.</summary>
		static GameObject LevelGraphic(Transform pool)
		{
			GameObject g = Make.UI("LevelGraphic", pool, 120, 120, false);
			LevelGraphicScript s = g.AddComponent<LevelGraphicScript>();
			s.styleImage = Make.Image("Style", g.transform);
			s.levelNumber = Make.Text("Number", g.transform);
			s.stars = new GameObject[3];
			for (int i = 0; i < 3; i++) s.stars[i] = Make.Image("Star" + (i + 1), g.transform, Make.Sprite("Star"), false).gameObject;
			s.bonusLook = Make.Image("Bonus", g.transform, Make.Sprite("BonusLevel"), false).gameObject;
			s.anim = g.AddComponent<Animation>();
			s.anim.playAutomatically = false;
			s.anim.AddClip(s.appearClip = "LevelAppear", 0.5f);
			s.anim.AddClip(s.addStarClip = "LevelAddStar", 0.8f);
			return g;
		}

		static Menu AddMenu(MapContext c, string name)
		{
			Menu m = Make.Menu(name, c.canvas).GetComponent<Menu>();
			c.disabledObjects.Add(m.gameObject);
			return m;
		}

		static void BuildMapUI(MapContext c)
		{
			c.mapUI = AddMenu(c, "MapUI");
			c.map.mapUI = c.mapUI;
			Transform ui = c.mapUI.transform;
			MapUIScript s = c.mapUI.gameObject.AddComponent<MapUIScript>();
			Make.Image("EnergyIcon", ui, Make.Sprite("EnergyIcon"));
			s.textAP = Make.Text("EnergyAmount", ui);
			s.timeHolder = Make.UI("EnergyTimer", ui).AddComponent<CanvasGroup>();
			s.textTime = Make.Text("EnergyTime", s.timeHolder.transform);
			s.energyGainHolder = s.textAP.transform;
			s.energyGainParticles = Make.ParticlesPrefab("EnergyGainParticles");
			s.textCoin = Make.Text("CoinsAmount", ui);
			s.tokensText = Make.Text("TokensAmount", ui);
			DiamondAmount d = Make.UI("Diamonds", ui).AddComponent<DiamondAmount>();
			d.diamondAmount = Make.Text("DiamondsAmount", d.transform);
			d.diamondParticlesHolder = d.transform;
			d.diamondGainParticles = Make.ParticlesPrefab("DiamondGainParticles");
			d.diamondSpentParticles = Make.ParticlesPrefab("DiamondSpentParticles");
			c.map.reminder = Make.Image("Reminder", ui, Make.Sprite("GrowReminder")).gameObject;
			c.disabledObjects.Add(c.map.reminder);

			Make.Button("MapBottom", ui, c.menuMgr, "ShowMenuMapBottom");
			Make.Button("Story", ui, c.menuMgr, "ShowMenuStory");
			// the designers' debug panel
			GameObject debug = Make.UI("DebugPanel", ui);
			c.disabledObjects.Add(debug);
			Make.Button("Debug", ui, c.menuMgr, "EnableObject", debug);
			foreach (string m in new[] { "UnlockAllLevels", "EraseAllLevelsData", "UnlockRandomChar", "AddMoreCoins", "AddMoreDiamods",
				"SmanjiZa1AP", "ResetAllChars", "RemovePlayerPrefs", "SaveGame", "LoadGame" })
				Make.Button(m, debug.transform, c.map, m);
			Make.Button("Close", debug.transform, c.menuMgr, "DisableObject", debug);
		}

		static Button CloseButton(MapContext c, Menu menu, string name = "Close")
		{
			Button b = Make.Button(name, menu.transform, c.menuMgr, "CloseMenu", menu);
			c.Label(name, b.transform);
			return b;
		}

		static void BuildPopUps(MapContext c)
		{
			// help: its text by ProfileManager.helpText; the characters button shows after the characters help
			Menu help = AddMenu(c, "HelpScreen");
			c.map.helpScreenMenu = help;
			HelpScreen hs = help.gameObject.AddComponent<HelpScreen>();
			hs.helpText = Make.Text("HelpText", help.transform);
			hs.normalButton = Make.Button("OK", help.transform, c.map, "CloseHelp").gameObject;
			c.Label("OK", hs.normalButton.transform);
			c.helpCharacterButton = Make.Button("CharactersButton", help.transform, c.map, "CloseHelp");
			c.Label("Characters", c.helpCharacterButton.transform);
			hs.characterButton = c.helpCharacterButton.gameObject;

			// daily reward: Claim pays; the gift clip plays the reward sound and closes the pop-up
			Menu daily = AddMenu(c, "PopUpDailyReward");
			c.map.dailyRewardMenu = daily;
			c.Label("DailyReward", daily.transform);
			DailyRewardMenu dr = daily.gameObject.AddComponent<DailyRewardMenu>();
			dr.fillBar = Make.Image("DaysBar", daily.transform, Make.Sprite("DailyBar"));
			dr.fillBar.type = Image.Type.Filled;
			dr.textNumberOfCoins = Make.Text("RewardCoins", daily.transform);
			dr.fillSpeed = 1;
			dr.claimButton = Make.Button("Claim", daily.transform, dr, "GetRewards");
			c.Label("Claim", dr.claimButton.transform);
			GameObject gift = Make.Image("Gift", daily.transform, Make.Sprite("Gift")).gameObject;
			dr.giftAnimation = gift.AddComponent<Animation>();
			dr.giftAnimation.playAutomatically = false;
			dr.giftAnimation.AddClip("GiftOpen", 2);
			dr.giftAnimation.AddEvent("GiftOpen", 0.3f, "PlaySound");
			dr.giftAnimation.AddEvent("GiftOpen", 2, "CloseSetMenu");
			CloseMenu close = gift.AddComponent<CloseMenu>();
			close.menuMgr = c.menuMgr;
			close.menu = daily;
			close.rewardSFX = c.Sfx("DailyReward");

			Menu rate = AddMenu(c, "PopUpRateApp");
			c.map.rateAppMenu = rate;
			RateAppMenu ra = rate.gameObject.AddComponent<RateAppMenu>();
			c.Label("RateText", rate.transform);
			c.Label("RateUs", Make.Button("Rate", rate.transform, ra, "Rate").transform);
			CloseButton(c, rate, "Later");

			Menu soon = AddMenu(c, "PopUpComingSoon");
			c.map.popUpComingSoon = soon;
			c.Label("ComingSoon", soon.transform);
			CloseButton(c, soon, "OK").onClick.AddPersistentListener(soon.gameObject.AddComponent<PopUpCommingSoonScript>(), "ShowedCommingSoon");
		}

		static void BuildQuitQuestion(MapContext c)
		{
			// QuitManager finds it by name, so it stays active; Check shows its panel
			QuitQuestion q = Make.UI("QuitQuestion", c.canvas).AddComponent<QuitQuestion>();
			q.questionPanel = Make.UI("Panel", q.transform, 600, 400, false);
			c.disabledObjects.Add(q.questionPanel);
			c.Label("QuitQuestion", q.questionPanel.transform);
			c.Label("Yes", Make.Button("Yes", q.questionPanel.transform, q, "Yes").transform);
			c.Label("No", Make.Button("No", q.questionPanel.transform, q, "No").transform);

			// disabledObjects[9] and [10]: the menus that MenuManager.ShowMenuMapBottom and ShowMenuStory show
			Menu bottom = Make.Menu("MapBottom", c.canvas).GetComponent<Menu>();
			Make.Image("MapBottomArt", bottom.transform, Make.Sprite("MapBottom"));
			Make.Button("Back", bottom.transform, c.menuMgr, "ShowMenu", c.mapUI);
			Menu story = Make.Menu("Story", c.canvas).GetComponent<Menu>();
			Make.Image("StoryArt", story.transform, Make.Sprite("Story"));
			Make.Button("Back", story.transform, c.menuMgr, "ShowMenu", c.mapUI).onClick.AddPersistentListener(story, "ResetObject");
			c.disabledObjects.Add(bottom.gameObject);
			c.disabledObjects.Add(story.gameObject);
		}
	}
}
