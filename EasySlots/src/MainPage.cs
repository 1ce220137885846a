using CocosSharp;
using EasySlots.SlotGame;
using Xamarin.Forms;

namespace EasySlots
{
	/// <summary>
	/// Holds the game view. Scenes are built once the view exists, after App.ScreenWidth and
	/// App.ScreenHeight have been set.
	/// </summary>
	public class MainPage : ContentPage
	{
		CCGameView gameView;
		GameScene gameScene;

		public MainPage()
		{
			var gameViewHolder = new CocosSharpView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			gameViewHolder.ViewCreated += (sender, e) =>
			{
				gameView = (CCGameView)sender;
				ShowMenu();
			};
			Content = gameViewHolder;
		}

		void ShowMenu()
		{
			gameScene = null;
			var menu = new MenuScene(gameView)
			{
				OnFarmButtonPressed = (sender, point) => ShowGame(Themes.Farm),
				OnCandyButtonPressed = (sender, point) => ShowGame(Themes.Candy),
				OnDinosaurButtonPressed = (sender, point) => ShowGame(Themes.Dinosaur),
				OnFashionButtonPressed = (sender, point) => ShowGame(Themes.Fashion)
			};
			gameView.RunWithScene(menu);
		}

		void ShowGame(Themes theme)
		{
			SlotTheme.CurrentTheme = SlotTheme.Images[theme];
			var scene = new GameScene(gameView)
			{
				OnBackButtonPressed = (sender, point) => ShowMenu()
			};
			scene.Schedule(ElapsedTime => scene.Tick(ElapsedTime));
			gameScene = scene;
			gameView.RunWithScene(scene);
		}

		/// <summary>
		/// While a game shows, goes back to the menu and returns false; on the menu returns true,
		/// so the caller may ask to quit.
		/// </summary>
		public bool HandleBackButtonPressed()
		{
			if (gameScene == null)
			{
				return true;
			}
			ShowMenu();
			return false;
		}
	}
}
