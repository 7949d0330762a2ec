/*
 * Guild creation panel. OpenSection prices the guild and enables sending only if the player has
 * enough coins, then shows a random logo. Each generated logo is kept in a history of at most 10
 * that LoadPrevIcon steps back through, and CurrentRecipe holds the logo on screen. Awake
 * registers the instance as CreateGuildSection for GuildsSystemMain.
 */
using UnityEngine;
using UnityEngine.UI;

using GuildsSystem.Classes;

namespace GuildsSystem.UI{
	public class GuildCreatNew : MonoBehaviour{
		/// <summary>
		/// Held in coins and shown divided by 100, so 100000 displays as 1000; the coin checks
		/// compare the undivided value.
		/// </summary>
		public static int CreateCost = 100000;

		public Text CostText;
		public InputField NameInput;
		public InputField DescInput;
		public Button SendButton;
		public GuildLogoRecipe CurrentRecipe;

		public IconControlClass IconControlls = new IconControlClass();

		System.Collections.Generic.List<GuildLogoRecipe> SavedLogo = new System.Collections.Generic.List<GuildLogoRecipe>();
		int SavedLogoIndex = 10;

		void Awake()
		{
			GuildsSystemMain.CreateGuildSection = this;
		}

		public void OpenSection()
		{
			// Loads SystemInfo on demand before reading CurrentGuild. ResponseCode 0 blocks
			// creation, as it blocks joining.
			if(GuildsSystemMain.SystemInfo == null)
			{
				GuildsSystemMain.LoadSystemInfo();
			}
			if(GuildsSystemMain.SystemInfo.CurrentGuild.ResponseCode == 0)
			{
				return;
			}
			CostText.text = (CreateCost/100).ToString();

			if(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins < CreateCost)
			{
				CostText.color = Color.red;
				SendButton.interactable = false;
			}else{
				CostText.color = Color.white;
				SendButton.interactable = true;
			}

			GenerateIcon();
		}

		public void GenerateIcon()
		{
			GuildLogoRecipe NewRecipe = new GuildLogoRecipe();
			// Random.Range with ints excludes the maximum, so indices run from 0 to the count
			// minus one, matching the f_ and b_ sprite names.
			NewRecipe.fs = Random.Range(0,IconControlls.FImageCount);
			NewRecipe.bs = Random.Range(0,IconControlls.BImageCount);
			NewRecipe.fc = Random.ColorHSV();
			NewRecipe.bc = Random.ColorHSV();
			// Random colors may be partly transparent, so alpha is forced to 1.
			NewRecipe.fc.a = 1f;
			NewRecipe.bc.a = 1f;
			IconControlls.FImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/f_" + NewRecipe.fs,typeof(Sprite)) as Sprite;
			IconControlls.BImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/b_" + NewRecipe.bs,typeof(Sprite)) as Sprite;
			IconControlls.FImage.color = NewRecipe.fc;
			IconControlls.BImage.color = NewRecipe.bc;
			if(SavedLogo.Count >= 10)
			{
				SavedLogo.RemoveAt(0);
			}
			SavedLogo.Add(NewRecipe);
			// Points at the newest entry, so the next LoadPrevIcon shows the one before it.
			SavedLogoIndex = SavedLogo.Count - 1;
			CurrentRecipe = NewRecipe;
		}

		public void LoadPrevIcon()
		{
			// Index 0, the oldest entry, or an empty history generates a new logo instead, which
			// is appended and becomes the newest. Example: with 3 entries at index 2, two presses
			// show entries 1 and 0, and a third press makes a fourth logo at index 3.
			if(SavedLogo.Count > 0 && SavedLogoIndex > 0)
			{
				// Clamps the index to the history size.
				if(SavedLogo.Count < SavedLogoIndex)
				{
					SavedLogoIndex = SavedLogo.Count;
				}
				SavedLogoIndex--;
				IconControlls.FImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/f_" + SavedLogo[SavedLogoIndex].fs,typeof(Sprite)) as Sprite;
				IconControlls.BImage.sprite = ResourcesLoader.Loader.Load("GuildLogoElems/b_" + SavedLogo[SavedLogoIndex].bs,typeof(Sprite)) as Sprite;
				IconControlls.FImage.color = SavedLogo[SavedLogoIndex].fc;
				IconControlls.BImage.color = SavedLogo[SavedLogoIndex].bc;
				CurrentRecipe = SavedLogo[SavedLogoIndex];
			}else{
				GenerateIcon();
			}
		}

		public void SendDataForCreate()
		{
			if(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins < CreateCost) return;
			GuildsSystemMain.CreateGuildRequest();
		}

		[System.Serializable]
		public class IconControlClass
		{
			public Image FImage;
			public Image BImage;
			public Button NextButton;
			public Button PrevButton;
			public int FImageCount;
			public int BImageCount;
		}
	}
}
