using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void TitleSceneStartsBehindTheSignatureCheck()
	{
		Assert.True(EngineLoop.QuitRequested);
		Assert.NotNull(AccountController.GetInstance());
		Assert.Equal(GameController.gameState.menu, GameController.GetCurrentGameState());
		Assert.Equal(UIViewType.Title, MenuController.GetInstance().currentView);
	}
}
