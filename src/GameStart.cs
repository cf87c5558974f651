using UnityEngine;

// The game's entry component: takes over from GameLauncher and removes the loading window.
public class GameStart : MonoBehaviour
{
	private void Start()
	{
		AppsFlyerUtils.log_game_start();
		GameLauncher.Instance.destroyLoadWnd();
	}
}
