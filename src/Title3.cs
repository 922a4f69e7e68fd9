using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Title screen: Joystick1Button0 starts the timed game, Joystick1Button1 the dominion game.
/// </summary>
public class Title3 : MonoBehaviour
{
	public static bool modeSelect; //ドミニオンモード
	void Update () {
		if (Input.GetKeyDown (KeyCode.Joystick1Button0)) {
			GameStart (false);
		} else if (Input.GetKeyDown (KeyCode.Joystick1Button1)) {
			GameStart (true);
		}
	}
	void GameStart(bool dominion){
		modeSelect = dominion;
		// A new game starts at round 1 with no wins.
		GameManager.roundNumber = 0;
		GameManager.friendWin = 0;
		GameManager.enemyWin = 0;
		SceneManager.LoadScene ("Main");
	}
}
