using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using EnemyAI;

// Starts at "Logo" and runs the game on the input lines of standard input until they end or the
// game quits, printing each scene load and, once a game second, what the scene shows.
Scenes.Register();
SceneManager.sceneLoaded = scene => Console.WriteLine($"{Time.time,6:F1}s  load {scene}");
SceneManager.LoadScene("Logo");
Engine.Step(0f);
string line;
while (!Application.hasQuit && (line = Console.ReadLine()) != null)
    Host.Run(line, Report);

static void Report()
{
    var text = $"{Time.time,6:F1}s  {SceneManager.activeScene}";
    var manager = GameObject.Find("GameManager");
    if (SceneManager.activeScene == "Main" && manager)
    {
        var gm = manager.GetComponent<GameManager>();
        string Shown(GameObject o, string value) => o.activeInHierarchy ? value : "-";
        var pc = gm.player.GetComponent<PlayerController>();
        var sprite = new[] { pc.front, pc.back, pc.left, pc.right }.FirstOrDefault(o => o.activeSelf);
        text += $"  round {Shown(gm.roundText, gm.roundText.GetComponent<TextMeshProUGUI>().text)}"
            + $"  timer {Shown(gm.countdownText.gameObject, gm.countdownText.text)}"
            + $"  bars {gm.friendBar.fill:F2}/{gm.enemyBar.fill:F2}"
            + $"  player {gm.player.transform.position} {sprite?.name}";
        foreach (var f in GameObject.FindGameObjectsWithTag("Friend").Concat(GameObject.FindGameObjectsWithTag("Enemy")))
            text += $"\n         {f.name,-7} health {f.GetComponent<EnemyHealth>().health,4:F1} at {f.transform.position}";
    }
    Console.WriteLine(text);
}
