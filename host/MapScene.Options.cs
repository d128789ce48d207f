// The map's options: the pop-up (sound and music holders, the language strip, the Facebook log-in), MapUI's
// options button, and the button sound on the map's buttons. The sound, music and Facebook part is also the
// game's pause menu's (OptionsParts).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class MapScene
	{
		static readonly string[] languages = { "en", "sr", "de" };	// a flag per language; one without a file stays hidden
		const float StripWidth = 400, FlagWidth = 200;

		static partial void AddOptions(MapContext c)
		{
			Menu options = AddMenu(c, "PopUpOptions");
			PopUpOptions p = options.gameObject.AddComponent<PopUpOptions>();
			Text[] parts = OptionsParts(p);
			c.texts.AddRange(parts);
			p.allTexts = new[] { c.Label("Options", options.transform), c.Label("Language", options.transform), parts[0], parts[1], parts[2] };
			LanguageStrip(options.transform, p, c.map);
			CloseButton(c, options);
			c.Label("Options", Make.Button("Options", c.mapUI.transform, c.menuMgr, "ShowMenuOnTop", options).transform);

			// every button of the map plays the button sound as it is pressed
			int sound = c.Sfx("Button");
			foreach (Button b in c.canvas.GetComponentsInChildren<Button>(true))
				if (b.GetComponent<ButtonSoundsScript>() == null) b.gameObject.AddComponent<ButtonSoundsScript>().buttonDownSoundIndex = sound;
		}

		/// <summary>The options' sound and music holders (a label, an active Scrollbar and a Toggle each, found by
		/// SoundManager) and the Facebook log-in holder; returns their labels.</summary>
		public static Text[] OptionsParts(PopUpOptions p)
		{
			Text[] labels = new Text[3];
			string[] holders = { "Sound", "Music" };
			for (int i = 0; i < 2; i++)
			{
				Transform h = Make.UI(holders[i] + "Holder", p.transform, 500, 80).transform;
				labels[i] = Make.Text(holders[i], h, holders[i]);
				Make.UI(holders[i] + "Slider", h, 300, 40).AddComponent<Scrollbar>();
				Make.UI(holders[i] + "Toggle", h, 60, 60).AddComponent<Toggle>();
			}
			p.faceLogInHolder = Make.UI("FacebookHolder", p.transform, 500, 80);
			labels[2] = Make.Text("FacebookLogIn", Make.Button("FaceLogIn", p.faceLogInHolder.transform, p, "FaceLogIn").transform, "FacebookLogIn");
			return labels;
		}

		/// <summary>The language strip: a ScrollRect whose content holds a flag per language, laid out as Unity's
		/// horizontal layout would with the two half-strip spacers LanguageScroll adds (languages without a file hidden).</summary>
		static void LanguageStrip(Transform parent, PopUpOptions p, MapScript map)
		{
			GameObject strip = Make.UI("LanguageScroll", parent, StripWidth, 120);
			strip.AddComponent<Image>();
			ScrollRect scroll = strip.AddComponent<ScrollRect>();
			scroll.vertical = false;
			scroll.content = Make.UI("Content", strip.transform, StripWidth, 120).GetComponent<RectTransform>();
			scroll.content.pivot = scroll.content.anchorMin = scroll.content.anchorMax = new Vector2(0, 0.5f);
			LanguageScroll ls = strip.AddComponent<LanguageScroll>();
			ls.optionsPopUp = p;
			ls.mapScript = map;
			ls.flags = new GameObject[languages.Length];
			float x = StripWidth / 2;
			for (int i = 0; i < languages.Length; i++)
			{
				Image flag = Make.Image(languages[i], scroll.content, Make.Sprite("Flag_" + languages[i]));
				flag.rectTransform.sizeDelta = new Vector2(FlagWidth, 120);
				ls.flags[i] = flag.gameObject;
				if (!LanguageManager.CheckLanguage(languages[i])) continue;
				flag.rectTransform.anchoredPosition = new Vector2(x + FlagWidth / 2, 0);
				x += FlagWidth;
			}
			scroll.content.sizeDelta = new Vector2(x + StripWidth / 2, 120);
		}
	}
}
