// The map's shop: the energy pop-up (watch a video, upgrade), the coins pop-up (coins for diamonds), the
// diamonds pop-up (packs bought through OpenIABGoogleInappManager), and MapUI's buttons that open them.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class MapScene
	{
		static partial void AddShop(MapContext c)
		{
			Make.Obj("OpenIABGoogleInappManager").AddComponent<OpenIABGoogleInappManager>();

			Menu gems = AddMenu(c, "PopUpGems");
			c.Label("Diamonds", gems.transform);
			PopUpGemsMenu g = gems.gameObject.AddComponent<PopUpGemsMenu>();
			g.gemsAmount = new Text[GlobalVariables.gemsAmounts.Length];
			g.gemsCost = new Text[g.gemsAmount.Length];
			Make.Packs(gems.transform, g, "Gems", "AddGems", g.gemsAmount, g.gemsCost);
			g.addGemsSFX = c.Sfx("AddGems");

			Menu coins = AddMenu(c, "PopUpCoins");
			c.Label("Coins", coins.transform);
			PopUpCoinsScript k = coins.gameObject.AddComponent<PopUpCoinsScript>();
			k.coinsAmount = new Text[GlobalVariables.coinsAmounts.Length];
			k.coinsCost = new Text[k.coinsAmount.Length];
			Make.Packs(coins.transform, k, "Coins", "AddCoins", k.coinsAmount, k.coinsCost);
			k.currentCoinsText = Make.Text("CoinsNow", coins.transform);
			k.coinsGainPlaceHolder = k.currentCoinsText.transform;
			k.coinsGainParticles = ParticlesPrefab("CoinsGainParticles");
			k.menuMgr = c.menuMgr;
			k.diamondsMenu = gems;
			k.getCoinsSFX = c.Sfx("GetCoins");

			Menu energy = c.popUpEnergy = AddMenu(c, "PopUpEnergy");
			c.Label("Energy", energy.transform);
			PopUpEnergyScript e = energy.gameObject.AddComponent<PopUpEnergyScript>();
			e.curentAP = Make.Text("EnergyNow", energy.transform);
			e.watchVideo = Make.Button("WatchVideo", energy.transform, e, "FullEnergy").gameObject;
			c.Label("WatchVideo", e.watchVideo.transform);
			e.energyFullCost = Make.Text("Amount", e.watchVideo.transform);
			Button upgrade = Make.Button("UpgradeEnergy", energy.transform, e, "UpgradeEnergy");
			c.Label("UpgradeEnergy", upgrade.transform);
			e.energyUpgradeCost = Make.Text("Cost", upgrade.transform);
			e.menuMgr = c.menuMgr;
			e.popUpCoinsMenu = coins;
			e.energyGainHolder = e.curentAP.transform;
			e.energyGainParticles = ParticlesPrefab("EnergyGainParticles");
			e.energyGainSFX = c.Sfx("EnergyGain");
			e.energyUpgradeSFX = c.Sfx("EnergyUpgrade");

			foreach (Menu m in new[] { gems, coins, energy })
			{
				CloseButton(c, m);
				Make.Button("Open" + m.name, c.mapUI.transform, c.menuMgr, "ShowMenuOnTop", m);
			}
		}
	}
}
