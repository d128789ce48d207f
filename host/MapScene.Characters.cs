// MapScene's characters part: the characters menu with its counters, the 15 cards on five pages (one per colour,
// swiped or chosen by the page dots) and the character pop-up that grows the character a card opens.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class MapScene
	{
		/// <summary>
		/// Builds CharactersMenu and the pop-up before the pages, so each card can be handed the
		/// pop-up; the file read in the card loop is relative to the current directory, which
		/// Game.Boot sets to src.
		/// </summary>
		static partial void AddCharacters(MapContext c)
		{
			// The pages sit PageWidth apart inside one content strip: page p is at x = 720 * p,
			// and the strip is 720 * 5 = 3600 wide.
			const int CharacterCount = 15, PageWidth = 720;
			Menu menu = AddMenu(c, "CharactersMenu");
			Transform m = menu.transform;
			CharactersMenuScript s = menu.gameObject.AddComponent<CharactersMenuScript>();
			Image background = Make.Image("Background", m, Make.Sprite("CharactersBackground"));
			c.Label("Characters", m);
			s.textAP = Make.Text("EnergyAmount", m);
			s.timeHolder = Make.UI("EnergyTimer", m).AddComponent<CanvasGroup>();
			s.textTime = Make.Text("EnergyTime", s.timeHolder.transform);
			s.textCoin = Make.Text("CoinsAmount", m);
			c.Label("Close", Make.Button("Close", m, c.menuMgr, "ShowMenu", c.mapUI).transform);
			c.Label("Characters", Make.Button("Characters", c.mapUI.transform, c.menuMgr, "ShowMenu", menu).transform);
			// The help screen's Characters button already calls CloseHelp; this adds a second
			// listener that opens the menu as well.
			c.helpCharacterButton.onClick.AddPersistentListener(c.menuMgr, "ShowMenu", menu);

			PopUpCharacterScript popUp = CharacterPopUp(c, s);

			// the pages: a scroll whose content holds five pages side by side
			GameObject pages = Make.UI("Pages", m, PageWidth, 1000);
			pages.AddComponent<Image>();
			ScrollRect scroll = pages.AddComponent<ScrollRect>();
			scroll.vertical = false;
			scroll.content = Make.UI("Content", pages.transform, PageWidth * 5, 1000).GetComponent<RectTransform>();
			BigScrollHolderScript big = pages.AddComponent<BigScrollHolderScript>();
			big.backgroundImage = background;
			// One background colour per page, in page order.
			big.backgroundColors = new[] { Color.red, Color.green, Color.blue, Color.yellow, new Color(0.6f, 0.2f, 0.8f) };
			big.activeColor = Color.white;
			big.inactiveColor = Color.gray;
			big.colorTransitionDuration = 0.5f;
			big.posButtons = new Image[5];
			big.posImages = new Image[5];
			Transform dots = Make.UI("PageDots", m).transform;
			// The count of cards placed so far on each page; a card's row is that count before it
			// is incremented.
			int[] onPage = new int[5];
			for (int p = 0; p < 5; p++)
			{
				Make.UI("Page" + p, scroll.content).transform.localPosition = new Vector3(PageWidth * p, 0, 0);
				// The dots pass p / 4: dot 0 passes 0, dot 2 passes 0.5 and dot 4 passes 1.
				Button dot = Make.Button("Dot" + p, dots, big, "SetNewPosition", p / 4f);
				big.posButtons[p] = dot.GetComponent<Image>();
				big.posImages[p] = Make.Image("Icon", dot.transform, Make.Sprite("PageIcon" + p));
			}

			s.charactersCards = new CharacterCardScript[CharacterCount];
			popUp.characterSprites = new OneCharacterSprites[CharacterCount];
			for (int i = 0; i < CharacterCount; i++)
			{
				string[] file = File.ReadAllText("Assets/Resources/Characters/Character_" + i + ".txt").Split('\n');
				// The page must be 1 to 5, since it indexes onPage and names one of Page0 to
				// Page4.
				int page = int.Parse(file[2].Trim()) - 1;
				Sprite[] looks = Make.Sprites(file[1].Trim() + "Card", 5);
				// The pop-up and the card share one array of five looks per character.
				popUp.characterSprites[i] = new OneCharacterSprites { sprites = looks };
				// A page's first card gets row 0; the next card on that page gets row 1.
				s.charactersCards[i] = Card(c, i, looks, scroll.content.Find("Page" + page), onPage[page]++, popUp);
			}
		}

		/// <summary>A card: its image and outline, the picture, level, name and the upgrade button with its reminder.</summary>
		static CharacterCardScript Card(MapContext c, int id, Sprite[] looks, Transform page, int row, PopUpCharacterScript popUp)
		{
			GameObject card = Make.UI("Card" + id, page, 200, 280);
			// Rows step down 300 from y = 300: row 0 is at 300, row 1 at 0 and row 2 at -300.
			card.transform.localPosition = new Vector3(0, 300 - 300 * row, 0);
			card.AddComponent<Image>();
			card.AddComponent<Outline>();
			Make.Image("characterImage", card.transform);
			Transform name = Make.Image("NameBackground", card.transform).transform;
			Make.Text("Level", Make.Image("LevelBox", name).transform);
			Make.Text("Name", name);
			GameObject upgrade = Make.Image("ButtonUpgrade", name, Make.Sprite("UpgradeButton")).gameObject;
			upgrade.AddComponent<Animator>();
			Make.Image("Reminder", upgrade.transform, Make.Sprite("GrowReminder"));
			CharacterCardScript s = card.AddComponent<CharacterCardScript>();
			s.characterID = id;
			s.characterSprites = looks;
			s.popUpCharacterUI = popUp;
			s.menuMgr = c.menuMgr;
			// Sfx adds "CardTap" on the first call only, so every card gets the same sound index.
			s.sfxID = c.Sfx("CardTap");
			return s;
		}

		/// <summary>The pop-up "PopUpCharacter": picture, name, level, damage now and next, the price and the grow button.</summary>
		static PopUpCharacterScript CharacterPopUp(MapContext c, CharactersMenuScript menu)
		{
			Menu m = AddMenu(c, "PopUpCharacter");
			Transform t = m.transform;
			PopUpCharacterScript p = m.gameObject.AddComponent<PopUpCharacterScript>();
			p.charactersMenu = menu;
			p.characterImage = Make.Image("Character", t);
			p.characterName = Make.Text("Name", t);
			// Only the Label texts are translated; the value texts beside them are plain and
			// filled in by the pop-up script.
			c.Label("Level", t);
			p.characterLevel = Make.Text("CharacterLevel", t);
			c.Label("Damage", t);
			p.damageNow = Make.Text("DamageNow", t);
			p.damageNext = Make.Text("DamageNext", t);
			p.growCoins = Make.Text("GrowCoins", t);
			p.growDiamonds = Make.Text("GrowDiamonds", t);
			Button grow = Make.Button("Grow", t, p, "Grow");
			c.Label("Grow", grow.transform);
			grow.gameObject.AddComponent<Animator>();
			ButtonSoundsScript sound = grow.gameObject.AddComponent<ButtonSoundsScript>();
			sound.onClick = true;
			sound.buttonDownSoundIndex = c.Sfx("Grow");
			grow.gameObject.AddComponent<GrowButtonLocker>().growButtonLocker = Make.Image("Locked", grow.transform, Make.Sprite("GrowLocked")).gameObject;
			CloseButton(c, m);
			return p;
		}
	}
}
