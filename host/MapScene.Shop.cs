// The map's shop: the energy pop-up (watch a video, upgrade), the coins pop-up (coins for diamonds), the
// diamonds pop-up (packs bought through OpenIABGoogleInappManager), and MapUI's buttons that open them. The
// pop-ups are also the game's (GemsPopUp, CoinsPopUp, EnergyPopUp).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class MapScene
	{
		static partial void AddShop(MapContext c)
		{
			Make.Obj("OpenIABGoogleInappManager").AddComponent<OpenIABGoogleInappManager>();

			PopUpGemsMenu g = GemsPopUp(c.canvas, c.texts);
			g.addGemsSFX = c.Sfx("AddGems");

			PopUpCoinsScript k = CoinsPopUp(c.canvas, c.texts, c.menuMgr, g);
			k.coinsGainPlaceHolder = k.currentCoinsText.transform;
			k.coinsGainParticles = Make.ParticlesPrefab("CoinsGainParticles");
			k.getCoinsSFX = c.Sfx("GetCoins");

			PopUpEnergyScript e = EnergyPopUp(c.canvas, c.texts, c.menuMgr, k, p =>
			{
				p.watchVideo = Make.Button("WatchVideo", p.transform, p, "FullEnergy").gameObject;
				c.Label("WatchVideo", p.watchVideo.transform);
				p.energyFullCost = Make.Text("Amount", p.watchVideo.transform);
			});
			e.energyGainHolder = e.curentAP.transform;
			e.energyGainParticles = Make.ParticlesPrefab("EnergyGainParticles");
			e.energyGainSFX = c.Sfx("EnergyGain");
			e.energyUpgradeSFX = c.Sfx("EnergyUpgrade");
			c.popUpEnergy = e.GetComponent<Menu>();

			foreach (Menu m in new[] { g.GetComponent<Menu>(), k.GetComponent<Menu>(), c.popUpEnergy })
			{
				c.disabledObjects.Add(m.gameObject);
				CloseButton(c, m);
				Make.Button("Open" + m.name, c.mapUI.transform, c.menuMgr, "ShowMenuOnTop", m);
			}
		}

		/// <summary>The diamonds pop-up: its title and a button per pack.</summary>
		public static PopUpGemsMenu GemsPopUp(Transform parent, List<Text> texts)
		{
			GameObject gems = Make.Menu("PopUpGems", parent);
			Make.Label("Diamonds", gems.transform, texts);
			PopUpGemsMenu g = gems.AddComponent<PopUpGemsMenu>();
			Make.Packs(gems.transform, g, "Gems", "AddGems", GlobalVariables.gemsAmounts.Length, out g.gemsAmount, out g.gemsCost);
			return g;
		}

		/// <summary>The coins pop-up: its title, a button per pack and the coins now; too few diamonds open diamonds.</summary>
		public static PopUpCoinsScript CoinsPopUp(Transform parent, List<Text> texts, MenuManager menuMgr, PopUpGemsMenu diamonds)
		{
			GameObject coins = Make.Menu("PopUpCoins", parent);
			Make.Label("Coins", coins.transform, texts);
			PopUpCoinsScript k = coins.AddComponent<PopUpCoinsScript>();
			Make.Packs(coins.transform, k, "Coins", "AddCoins", GlobalVariables.coinsAmounts.Length, out k.coinsAmount, out k.coinsCost);
			k.currentCoinsText = Make.Text("CoinsNow", coins.transform);
			k.menuMgr = menuMgr;
			k.diamondsMenu = diamonds.GetComponent<Menu>();
			return k;
		}

		/// <summary>The energy pop-up: its title, the energy now, the watch-video part that watchVideo adds, the upgrade.</summary>
		public static PopUpEnergyScript EnergyPopUp(Transform parent, List<Text> texts, MenuManager menuMgr, PopUpCoinsScript coins, Action<PopUpEnergyScript> watchVideo)
		{
			GameObject energy = Make.Menu("PopUpEnergy", parent);
			Make.Label("Energy", energy.transform, texts);
			PopUpEnergyScript e = energy.AddComponent<PopUpEnergyScript>();
			e.curentAP = Make.Text("EnergyNow", energy.transform);
			watchVideo(e);
			Button upgrade = Make.Button("UpgradeEnergy", energy.transform, e, "UpgradeEnergy");
			Make.Label("UpgradeEnergy", upgrade.transform, texts);
			e.energyUpgradeCost = Make.Text("Cost", upgrade.transform);
			e.menuMgr = menuMgr;
			e.popUpCoinsMenu = coins.GetComponent<Menu>();
			return e;
		}
	}
}
