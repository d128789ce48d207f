// Options (sound, music, language), the back button and quitting, rating and coming soon, button
// sounds and the ad plugin's calls; then the rules behind them: a sound's priority when every source is busy,
// the sliders with the toggles, the stored language, Back in each game menu.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class OptionsTests
	{
		/// <summary>
		/// Path prefix of the options pop-up, ending in a slash so child names can be appended;
		/// TrimEnd gives the pop-up's own path.
		/// </summary>
		const string Options = "Canvas/PopUpOptions/";
		static Toggle Toggle(string path) { return TestGame.Find(path).GetComponent<Toggle>(); }
		/// <summary>
		/// The volume sliders are Scrollbars, whose value runs from 0 to 1.
		/// </summary>
		static Scrollbar Slider(string path) { return TestGame.Find(path).GetComponent<Scrollbar>(); }
		/// <summary>
		/// Finds a music source by object name; FirstOrDefault gives null when no source has that
		/// name, which the fade test checks.
		/// </summary>
		static AudioSource Music(string name) { return UnityEngine.Object.FindObjectsOfType<MusicSourceScript>().Where(m => m.name == name).Select(m => m.GetComponent<AudioSource>()).FirstOrDefault(); }
		/// <summary>
		/// Compares floats within 0.01, for volumes that need not match exactly.
		/// </summary>
		static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.01f, expected + 0.01f); }

		/// <summary>A player past the first run, on level 1, who had today's reward.</summary>
		static TestGame Player()
		{
			TestGame game = TestGame.Player(2);
			// Records now as the last daily reward, in invariant culture so the stored text does
			// not depend on the machine's settings, then flushes the prefs before the game starts.
			PreviewLabs.PlayerPrefs.SetString("lastDailyReward", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
			PreviewLabs.PlayerPrefs.Flush();
			return game;
		}

		/// <summary>Loads GameScene on level 1 as the map leaves it and runs its intro to the top UI.</summary>
		static void PlayLevel(TestGame game)
		{
			// Sets the same statics as GameSceneTests' StartLevel, but the scene is loaded through
			// MenuManager from the running map.
			ProfileManager.curLevelID = "1";
			ProfileManager.curLevel = 0;
			ProfileManager.previousScene = "MapScene";
			ProfileManager.characterToUnlock = -1;
			game.Run("call Canvas MenuManager.LoadScene GameScene", "wait 3");
		}

		[Fact]
		public void MutingThroughTheTogglesStopsTheMusicAndIsKeptAfterARestart()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				// Clicking both toggles mutes sound and music.
				game.Run("click Canvas/MapUI/Options", "click " + Options + "SoundHolder/SoundToggle", "click " + Options + "MusicHolder/MusicToggle");
				Assert.False(SoundManager.SoundOn);
				Assert.Equal(0, Slider(Options + "SoundHolder/SoundSlider").value);
				// With sound off the listener volume is 0, and the map music has stopped.
				Assert.Equal(0, AudioListener.volume);
				Assert.False(Music("MusicMap").isPlaying);

				game.Restart();
				game.Start("MapScene", 1);
				// Muting lasts across the restart: the map music does not start.
				Assert.False(Music("MusicMap").isPlaying);
				game.Run("click Canvas/MapUI/Options");
				// A toggle's isOn is true while its sound is muted, the reverse of SoundOn.
				Assert.True(Toggle(Options + "SoundHolder/SoundToggle").isOn);
				Assert.True(Toggle(Options + "MusicHolder/MusicToggle").isOn);

				// Clicking the toggles again brings sound and music back at volume 1.
				game.Run("click " + Options + "SoundHolder/SoundToggle", "click " + Options + "MusicHolder/MusicToggle");
				Assert.Equal(1, Slider(Options + "SoundHolder/SoundSlider").value);
				Assert.Equal(1, AudioListener.volume);
				Assert.True(Music("MusicMap").isPlaying);
				Assert.Equal(1, Music("MusicMap").volume);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void AfterTheOptionsWereOpenedTwiceTheSlidersStillWorkInTheGameAndBackOnTheMap()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				// Opens and closes the options twice before the level is played.
				game.Run("click Canvas/MapUI/Options", "click " + Options + "Close", "click Canvas/MapUI/Options", "click " + Options + "Close");
				PlayLevel(game);
				// The pause menu's music slider at 0.4 sets MusicVolume and the game music's
				// volume.
				game.Run("key Escape", "set GameSceneCanvas/PauseMenu/MusicHolder/MusicSlider Scrollbar.value 0.4");
				Assert.Equal(0.4f, SoundManager.MusicVolume);
				Near(0.4f, Music("Music").volume);

				// At 0 the slider turns music off and stops the game music.
				game.Run("set GameSceneCanvas/PauseMenu/MusicHolder/MusicSlider Scrollbar.value 0");
				Assert.False(SoundManager.MusicOn);
				Assert.False(Music("Music").isPlaying);
				game.Run("key Escape");

				// Back on the map, the map's own slider at 0.7 turns music on again and the map
				// music plays at 0.7.
				game.Run("call \"Main Camera\" GameSceneScript.ExitToMap", "wait 4", "click Canvas/MapUI/Options", "set " + Options + "MusicHolder/MusicSlider Scrollbar.value 0.7");
				Assert.True(SoundManager.MusicOn);
				Assert.True(Music("MusicMap").isPlaying);
				Near(0.7f, Music("MusicMap").volume);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void MusicFadesInAtTheStartAndOutAsTheLevelIsLeft()
		{
			using (TestGame game = Player())
			{
				// Half way through the start the map music is mid-fade, between 0.3 and 0.7; a
				// second later it is at 1.
				game.Start("MapScene", 0.5f);
				Assert.InRange(Music("MusicMap").volume, 0.3f, 0.7f);
				game.Run("wait 1");
				Assert.Equal(1, Music("MusicMap").volume);

				// Starts the map music's fade by hand before the level loads.
				Music("MusicMap").GetComponent<MusicSourceScript>().FadeOut(1, true);		// as the map does when a level loads
				PlayLevel(game);
				// Once the level has loaded no map music source is found and the game music plays
				// at 1.
				Assert.Null(Music("MusicMap"));
				Assert.Equal(1, Music("Music").volume);

				// At 2.7 after leaving, both tracks are part-way, one fading out and one in; a
				// second later the game music is gone and the map music is at 1.
				game.Run("call \"Main Camera\" GameSceneScript.ExitToMap", "wait 2.7");
				Assert.InRange(Music("Music").volume, 0.1f, 0.9f);
				Assert.InRange(Music("MusicMap").volume, 0.1f, 0.9f);
				game.Run("wait 1");
				Assert.Null(Music("Music"));
				Assert.Equal(1, Music("MusicMap").volume);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void DraggingTheLanguageStripTranslatesTheMapHelpNamesAndHintsAndIsKept()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				game.Run("click Canvas/MapUI/Options", "wait 1");
				Assert.False(TestGame.Find(Options + "LanguageScroll/Content/de").activeSelf);		// no language file
				// Dragging the English flag 220 to the left switches to the Serbian texts: map,
				// quit question, help, character names and hints all follow.
				game.Run("drag " + Options + "LanguageScroll/Content/en -220 0", "wait 1");
				Assert.Equal("Podešavanja", Text("Canvas/MapUI/Options/Options"));
				Assert.Equal("Da", Text("Canvas/QuitQuestion/Panel/Yes/Yes"));
				Assert.StartsWith("Povuci liniju", LanguageManager.help[0]);
				Assert.Equal("Tigar", LanguageManager.characterName[0]);
				// GetHint may return any one of the hints, so any of the eight is accepted.
				Assert.Contains(LanguageManager.GetHint(), new[] { "Duži lanci nanose više štete.", "Pojačanja u lancu eksplodiraju zajedno.",
					"Razvijaj likove da bi udarali jače.", "Energija se sama puni: jedna na svakih deset minuta.", "Vrati se svaki dan po nagradu u novčićima.",
					"Završi nivo sa preostalim potezima za više zvezdica.", "Pazi na boju na koju je neprijatelj otporan.", "Svaka boja ima tri lika za izbor." });

				// The choice is kept across a restart.
				game.Restart();
				game.Start("MapScene", 1);
				Assert.Equal("Podešavanja", Text("Canvas/MapUI/Options/Options"));
				Assert.Equal("Lisica", LanguageManager.characterName[5]);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void BackOnTheMapAsksTheQuitQuestionAndNoKeepsTheGameRunning()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				// Escape with the options open closes them and leaves MapUI current.
				game.Run("click Canvas/MapUI/Options", "key Escape");
				Assert.Equal("MapUI", CurrentMenu());
				Assert.False(TestGame.Find(Options.TrimEnd('/')).activeSelf);

				// A second Escape, on the map itself, asks the quit question; No hides it without
				// quitting.
				game.Run("key Escape");
				Assert.True(TestGame.Find("Canvas/QuitQuestion/Panel").activeSelf);
				game.Run("click Canvas/QuitQuestion/Panel/No");
				Assert.False(TestGame.Find("Canvas/QuitQuestion/Panel").activeSelf);
				Assert.False(Application.quitRequested);

				// While the map UI's back button is disabled Escape does nothing; once enabled
				// again, Escape and Yes quit.
				game.Run("call Canvas/MapUI Menu.DisableBackBtn", "key Escape");
				Assert.False(TestGame.Find("Canvas/QuitQuestion/Panel").activeSelf);
				game.Run("call Canvas/MapUI Menu.EnableBackBtn", "key Escape", "click Canvas/QuitQuestion/Panel/Yes");
				Assert.True(Application.quitRequested);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void RateOpensTheStoreAndIsNotOfferedAgainAndComingSoonShowsOnce()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				// With curLevel 15, AllowInteraction offers the rate pop-up.
				ProfileManager.curLevel = 15;
				game.Run("call MapCanvas/MapHolder MapScript.AllowInteraction");
				Assert.Equal("PopUpRateApp", CurrentMenu());
				// Rate prints the store address it opens; the second AllowInteraction then leaves
				// MapUI current, without the offer.
				string printed = game.Run("click Canvas/PopUpRateApp/Rate", "call MapCanvas/MapHolder MapScript.AllowInteraction");
				Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.Pet.Friends.Line.Match", printed);
				Assert.Equal("MapUI", CurrentMenu());

				// Levels 1 to 10 won and 200 unlocked, then a win of level 200 recorded as the
				// game scene would record it.
				for (int id = 1; id <= 10; id++) PreviewLabs.PlayerPrefs.SetInt(id.ToString(), 3);
				PreviewLabs.PlayerPrefs.SetInt("200", 2);
				ProfileManager.curLevel = 199;		// back on the map after winning the last level
				ProfileManager.curLevelID = "200";
				ProfileManager.previousScene = "GameScene";
				ProfileManager.LevelWon();
				game.Run("call Canvas MenuManager.LoadScene MapScene", "wait 2");
				// Coming back from the last level shows the coming-soon pop-up; after OK,
				// AllowInteraction leaves MapUI current.
				Assert.Equal("PopUpComingSoon", CurrentMenu());
				game.Run("click Canvas/PopUpComingSoon/OK", "call MapCanvas/MapHolder MapScript.AllowInteraction");
				Assert.Equal("MapUI", CurrentMenu());

				// After a restart, with curLevel 15 and level ID 200 again, neither pop-up is
				// offered.
				game.Restart();
				game.Start("MapScene", 1);
				ProfileManager.curLevel = 15;
				ProfileManager.curLevelID = "200";
				game.Run("call MapCanvas/MapHolder MapScript.AllowInteraction");
				Assert.Equal("MapUI", CurrentMenu());		// neither comes back after a restart
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void AButtonPlaysItsSoundWhileSoundIsOnAndNoneWhileItIsOff()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				TestGame.Find("AudioCenter/SfxButton").GetComponent<AudioSource>().clip = Host.Make.Clip("Button", 2);	// still heard after the click
				// Looks for the clip named Button playing on any SoundSource object, which is
				// where the button sound ends up.
				Func<bool> playing = () => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.name.StartsWith("SoundSource") && s.isPlaying && s.clip.name == "Button");
				game.Run("click Canvas/MapUI/Options");
				// Clicking Options plays the button sound.
				Assert.True(playing());

				// Sound is switched off, and the wait lets the earlier click's sound end, so only
				// the Close click can be heard.
				game.Run("click " + Options + "SoundHolder/SoundToggle", "wait 2", "click " + Options + "Close");
				Assert.False(playing());
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void TheAdActionsReachThePluginAsTheCodeSaysAndItsMessagesAreLogged()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				// Without the StartAds pref, Yes quits and no StartCMSAction is printed.
				Assert.DoesNotContain("StartCMSAction", game.Run("key Escape", "click Canvas/QuitQuestion/Panel/Yes"));	// no ads yet: it quits
				Assert.True(Application.quitRequested);

				// With StartAds set and quitRequested cleared, the same Yes no longer quits.
				PreviewLabs.PlayerPrefs.SetBool("StartAds", true);
				Application.quitRequested = false;
				string printed = game.Run("key Escape", "click Canvas/QuitQuestion/Panel/Yes", "click Canvas/MapUI/Options", "key Escape");
				Assert.False(Application.quitRequested);
				PlayLevel(game);
				ProfileManager.curLevel = 9;
				printed += game.Run("key Escape", "click GameSceneCanvas/PauseMenu/Resume",
					"call GameSceneCanvas MenuManager.ShowMenu \"GameSceneCanvas/WinnerScreen 1\"", "key Escape",
					"call GameSceneCanvas/PopUpEnergy PopUpEnergyScript.FullEnergy");
				// Each of the five action names must be printed, each followed by the line "Error
				// Contacting Android!".
				foreach (string action in new[] { "Exit", "BackToMenu", "Pause", "Level", "Reward" })
					Assert.Contains("Kliknut je StartCMSAction za " + action + "\nError Contacting Android!", printed);

				// Calls the CMS object's handlers directly with a ready flag, a banner state, a
				// server time and a server value in option#field#value form; each must log its
				// line and both ready flags end up true.
				printed = game.Run("call ZenvirixCMS ZenvirixCMS.onCMSReady true", "call ZenvirixCMS ZenvirixCMS.BannerAlert Ready",
					"call ZenvirixCMS ZenvirixCMS.CurrentTime \"01.02.2024 10:20:30\"", "call ZenvirixCMS ZenvirixCMS.ValueFromServer Daily#dailyReward#50");
				Assert.Contains("CMS je inicijalizovan :)", printed);
				Assert.Contains("Banner ready!", printed);
				Assert.Contains("Trenutno vreme na serveru je: ", printed);
				Assert.Contains("Procitana vrednost za option:Daily i field:dailyReward sa servera je: 50", printed);
				Assert.True(ZenvirixCMS.cmsReady && ZenvirixCMS.bannerReady);

				// Asking for values prints the Android error line but nothing containing "error:".
				printed = game.Run("call ZenvirixCMS ZenvirixCMS.GetValueFromServerWithValues 1 2");
				Assert.Contains("Error Contacting Android!", printed);
				Assert.DoesNotContain("error:", printed);
				game.AssertNoErrors();
			}
		}

		// ------------------------------------------------------------ rules
		[Fact]
		public void WithEverySourceBusyASoundCutsOnlyOneOfLowerPriority()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				AudioCenter audio = AudioCenter.instance;
				// Only the pooled SoundSource objects count; playing(i) asks whether any of them
				// is playing sound i's clip.
				AudioSource[] sources = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.name.StartsWith("SoundSource")).ToArray();
				Func<int, bool> playing = i => sources.Any(s => s.isPlaying && s.clip == audio.sound[i].soundSource.clip);
				// Plays sound 0 once per source so that every source is busy.
				for (int i = 0; i < sources.Length; i++) audio.PlaySFX(0);
				// AudioSource priority runs from 0, the most important, to 256, the least, so 255
				// ranks below the busy sources and must not take one.
				audio.sound[1].soundSource.priority = 255;
				audio.PlaySFX(1);
				Assert.False(playing(1));
				// Priority 0 ranks above the busy sources, so sound 2 must cut one and play.
				audio.sound[2].soundSource.priority = 0;
				audio.PlaySFX(2);
				Assert.True(playing(2));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void ASliderAtZeroTurnsItsSoundOffAboveZeroOnAndTheToggleBringsBackTheOldVolume()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				string sound = Options + "SoundHolder/", music = Options + "MusicHolder/";
				// Sets sound to 0.6, then the toggle mutes it: the slider drops to 0, and the next
				// click restores 0.6.
				game.Run("click Canvas/MapUI/Options", "set " + sound + "SoundSlider Scrollbar.value 0.6", "click " + sound + "SoundToggle");
				Assert.Equal(0, Slider(sound + "SoundSlider").value);
				game.Run("click " + sound + "SoundToggle");
				Assert.Equal(0.6f, Slider(sound + "SoundSlider").value);
				Assert.True(SoundManager.SoundOn);

				// Dragging the slider to 0 turns sound off, and the toggle shows muted.
				game.Run("set " + sound + "SoundSlider Scrollbar.value 0");
				Assert.False(SoundManager.SoundOn);
				Assert.True(Toggle(sound + "SoundToggle").isOn);
				game.Run("click " + sound + "SoundToggle");		// muted at 0: it comes back at a tenth
				Assert.Equal(0.1f, Slider(sound + "SoundSlider").value);
				Assert.True(SoundManager.SoundOn);

				// The music slider works the same way: 0 stops the map music and marks the toggle;
				// 0.3 turns music back on, clears the toggle and plays at 0.3.
				game.Run("set " + music + "MusicSlider Scrollbar.value 0");
				Assert.False(Music("MusicMap").isPlaying);
				Assert.True(Toggle(music + "MusicToggle").isOn);
				game.Run("set " + music + "MusicSlider Scrollbar.value 0.3");
				Assert.True(SoundManager.MusicOn);
				Assert.False(Toggle(music + "MusicToggle").isOn);
				Assert.True(Music("MusicMap").isPlaying);
				Near(0.3f, Music("MusicMap").volume);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void TheStripOpensAtTheStoredLanguageAndADragBackStoresTheOther()
		{
			using (TestGame game = Player())
			{
				// Stored before the start so the strip opens on the Serbian flag.
				PreviewLabs.PlayerPrefs.SetString("ChosenLanguage", "sr");
				game.Start("MapScene", 1);
				game.Run("click Canvas/MapUI/Options", "wait 2");
				ScrollRect strip = TestGame.Find(Options + "LanguageScroll").GetComponent<ScrollRect>();
				Near(0.75f, strip.horizontalNormalizedPosition);		// the second of two flags in the middle
				Assert.Equal("Zvuk", Text(Options + "SoundHolder/Sound"));

				game.Run("drag " + Options + "LanguageScroll/Content/sr 60 0", "wait 2");		// not far enough: stays
				Near(0.75f, strip.horizontalNormalizedPosition);
				// A drag of 180 crosses over: the strip settles at 0.25, en is stored and the
				// texts switch to English.
				game.Run("drag " + Options + "LanguageScroll/Content/sr 180 0", "wait 2");
				Near(0.25f, strip.horizontalNormalizedPosition);
				Assert.Equal("en", PreviewLabs.PlayerPrefs.GetString("ChosenLanguage"));
				Assert.Equal("Sound", Text(Options + "SoundHolder/Sound"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void BackInTheGamePausesAndResumesAndLeadsFromEachEndScreenOn()
		{
			using (TestGame game = Player())
			{
				game.Start("MapScene", 1);
				PlayLevel(game);
				// In the level, Escape opens the pause menu and a second Escape closes it.
				game.Run("key Escape");
				Assert.Equal("PauseMenu", CurrentMenu("GameSceneCanvas"));
				game.Run("key Escape");
				Assert.Equal("TopUI", CurrentMenu("GameSceneCanvas"));

				// From the more-moves offer Escape leads to the loser screen, and from there to
				// the map.
				game.Run("call GameSceneCanvas MenuManager.ShowMenu GameSceneCanvas/MoreMovesMenu", "key Escape");
				Assert.Equal("LooserScreen", CurrentMenu("GameSceneCanvas"));
				game.Run("key Escape", "wait 3");
				Assert.Equal("MapScene", Application.loadedLevelName);

				PlayLevel(game);
				// From the win screen Escape leads to the wheel of fortune, and from there to the
				// map.
				game.Run("call GameSceneCanvas MenuManager.ShowMenu \"GameSceneCanvas/WinnerScreen 1\"", "key Escape");
				Assert.Equal("WheelOfFortune", CurrentMenu("GameSceneCanvas"));
				game.Run("key Escape", "wait 3");
				Assert.Equal("MapScene", Application.loadedLevelName);
				game.AssertNoErrors();
			}
		}
	}
}
