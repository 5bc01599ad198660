using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void TitleSceneStartsBehindTheSignatureCheckAndItsSplashEnds()
	{
		Assert.True(EngineLoop.QuitRequested);
		Assert.NotNull(AccountController.GetInstance());
		Assert.Equal(GameController.gameState.menu, GameController.GetCurrentGameState());
		Assert.Equal(UIViewType.Title, MenuController.GetInstance().currentView);
		// The splash ends by itself; the terms of use open over the main menu on a first start only.
		EngineLoop.Step(70);
		Assert.Equal(new[] { UIViewType.Title_Main }, MenuController.GetInstance().ownedViews);
		Assert.True(Find<UseOfTermController>().go_root.activeSelf);
		PlayerData.termsRead = true;
		Reopen();
		EngineLoop.Step(70);
		Assert.Equal(new[] { UIViewType.Title_Main }, MenuController.GetInstance().ownedViews);
		Assert.False(Find<UseOfTermController>().go_root.activeSelf);
	}
}
