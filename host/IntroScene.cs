// IntroScene (build index 0): the intro canvas with its fill bar and texts, the intro script, FacebookInit.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class IntroScene
	{
		public static void Build()
		{
			Make.Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			IntroSceneScript intro = Make.Obj("IntroScene").AddComponent<IntroSceneScript>();
			Make.Obj("FacebookInit").AddComponent<FacebookInit>();

			GameObject canvas = Make.UI("IntroCanvas", null, 720, 1280);
			canvas.AddComponent<Canvas>();
			Animator anim = canvas.AddComponent<Animator>();
			// the intro clip calls StartLevel as it ends; IntroOut's clip ends in DeleteSelf
			anim.AddEvent("", 3.3f, "StartLevel");
			anim.AddEvent("IntroOut", 0.5f, "DeleteSelf");
			Make.Image("Logo", canvas.transform, Make.Sprite("IntroLogo"));
			Image bar = Make.Image("FillBar", canvas.transform, Make.Sprite("IntroFillBar"));
			bar.type = Image.Type.Filled;
			Text loading = Make.Text("Loading", canvas.transform, "Loading");
			IntroTemp temp = canvas.AddComponent<IntroTemp>();
			temp.introScene = intro;
			temp.introCanvas = canvas;
			temp.fillBar = bar;
			temp.allTexts = new[] { loading };
			intro.introUI = temp;
		}
	}
}
