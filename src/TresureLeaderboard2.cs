using UnityEngine;
using TMPro;

/// <summary>
/// Ranking of one board: StartRun begins a run, EndRun enters its score into the board's ranking
/// kept in PlayerPrefs, best first, and shows the ranking.
/// </summary>
public class TresureLeaderboard2 : MonoBehaviour
{
	public TextMeshProUGUI rankingText;
	const int rankSize = 5; //ランキング件数
	int runBoard = -1; //プレイ中のボード

	public void StartRun(int board){
		runBoard = board;
	}
	public void EndRun(int board, int score){
		if (runBoard != board) {
			return;
		}
		runBoard = -1;
		int[] ranks = new int[rankSize + 1];
		int count = 0;
		for (int i = 0; i < rankSize; i++) {
			if (PlayerPrefs.HasKey (Key (board, i))) {
				ranks [count++] = PlayerPrefs.GetInt (Key (board, i));
			}
		}
		// The new score goes in before the first lower one; the list keeps its best rankSize.
		int place = count;
		while (place > 0 && ranks [place - 1] < score) {
			ranks [place] = ranks [place - 1];
			place--;
		}
		ranks [place] = score;
		if (count < rankSize) {
			count++;
		}
		rankingText.text = "";
		for (int i = 0; i < count; i++) {
			PlayerPrefs.SetInt (Key (board, i), ranks [i]);
			rankingText.text += (i + 1) + ". " + ranks [i] + "\n";
		}
	}
	static string Key(int board, int rank){
		return "Ranking" + board + "_" + rank;
	}
}
