// The map's start-level pop-up (goals, moves, energy cost, stars, a character slot per colour) and the
// transition to the game scene (its open clip tells the map it is in; IntroOut ends in DeleteSelf). The
// loading screen is also the game's (LoadingScreen).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class MapScene
	{
		static partial void AddStartLevel(MapContext c)
		{
			Menu menu = AddMenu(c, "PopUpStartLevel");
			c.map.startLevelMenu = menu;
			Transform t = menu.transform;
			PopUpStartLevelScript s = menu.gameObject.AddComponent<PopUpStartLevelScript>();
			s.mainMapScript = c.map;
			s.menuMgr = c.menuMgr;
			s.popUpEnergyMenu = c.popUpEnergy;
			s.levelNameText = Make.Text("LevelName", t);
			s.firstStar = Make.Image("Star1", t, Make.Sprite("Star"));
			s.secondStar = Make.Image("Star2", t, Make.Sprite("Star"));
			s.thirdStar = Make.Image("Star3", t, Make.Sprite("Star"));

			c.Label("Goals", t);
			s.goalsLayoutGroup = Make.UI("GoalsList", t).transform;
			s.premadeGoalHolder = Make.Prefab("Goal");
			s.premadeGoalHolder.AddComponent<RectTransform>();
			Make.Add<LevelIntroGoalHolderScript>(s.premadeGoalHolder, h => { h.goalSprite = Make.Image("Icon", h.transform); h.goalText = Make.Text("Count", h.transform); });
			s.achivementSprites = Make.Sprites("Goal", 20);
			c.Label("Moves", t);
			s.textMoves = Make.Text("MovesAmount", t);
			c.Label("Energy", t);
			s.textEnergyCost = Make.Text("EnergyCostAmount", t);
			s.textAvailableEnergy = Make.Text("EnergyAmount", t);
			s.energyParticlesHolder = s.textAvailableEnergy.transform;
			s.energyGainParticles = Make.ParticlesPrefab("EnergyGainParticles");
			s.energySpendParticles = Make.ParticlesPrefab("EnergySpendParticles");

			// a slot per colour 1..5 (a tap switches to the colour's next unlocked character); each character's five looks
			s.tapToSwitchHolder = Make.Image("TapToSwitch", t, Make.Sprite("TapToSwitch")).gameObject;
			s.characterSprites = new OneCharacterSprites[15];
			for (int i = 0; i < s.characterSprites.Length; i++) s.characterSprites[i] = new OneCharacterSprites { sprites = Make.Sprites("Character" + i + "Look", 5) };
			s.powerUps = Make.Sprites("PowerUp", 30);
			s.colorSlots = new ColorSlotScript[6];
			Transform slots = Make.UI("Characters", t).transform;
			for (int i = 1; i < 6; i++)
			{
				ColorSlotScript slot = Make.Button("Color" + i, slots, s, "ChangeChar", i).gameObject.AddComponent<ColorSlotScript>();
				slot.firstSlot = Make.Image("First", slot.transform);
				slot.secondSlot = Make.Image("Second", slot.transform);
				slot.powerUpIcon = Make.Image("PowerUp", slot.transform);
				slot.activeColor = Color.white;
				slot.inactiveColor = Color.gray;
				Animation a = slot.gameObject.AddComponent<Animation>();
				a.playAutomatically = false;
				a.AddClip("SlotSwitch", 0.5f);
				a.AddEvent("SlotSwitch", 0.25f, "NowChangePowerUp");
				s.colorSlots[i] = slot;
			}
			c.Label("Play", Make.Button("Play", t, s, "StartLevel").transform);
			c.Label("Close", Make.Button("Close", t, c.menuMgr, "ShowMenu", c.mapUI).transform);

			c.map.transitionMenu = Transition(c);
		}

		/// <summary>The loading screen under the map's transition root, which it keeps through the load.</summary>
		static Menu Transition(MapContext c)
		{
			GameObject g = Make.Menu("Transition", c.transitionRoot);
			g.GetComponent<Animator>().AddEvent("IsOpen=true", 0.5f, "TransitIsIn");
			g.AddComponent<TransitIn>().mapScript = c.map;
			TransitionScript s = LoadingScreen(g, c.transitionRoot.gameObject, Make.Sprite("Tiger2D"));
			s.allTexts = new[] { Make.Text("Loading", g.transform, "Loading") };
			return g.GetComponent<Menu>();
		}

		/// <summary>A loading screen on g (its IntroOut ends in DeleteSelf) that keeps introCanvas through the load: the
		/// fill bar, the tiger (an image if a sprite is given) and the tip; the scene adds the texts.</summary>
		public static TransitionScript LoadingScreen(GameObject g, GameObject introCanvas, Sprite tiger)
		{
			g.GetComponent<Animator>().AddEvent("IntroOut", 0.5f, "DeleteSelf");
			TransitionScript s = g.AddComponent<TransitionScript>();
			s.introCanvas = introCanvas;
			s.fillBar = Make.Image("FillBar", g.transform, Make.Sprite("TransitionFillBar"));
			s.fillBar.type = Image.Type.Filled;
			s.tiger2D = tiger != null ? Make.Image("Tiger", g.transform, tiger).gameObject : Make.UI("Tiger", g.transform);
			s.tiger2D.AddComponent<Animator>();
			s.tipsText = Make.Text("Tip", g.transform);
			return s;
		}
	}
}
