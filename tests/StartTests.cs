/*
 * Follows a real start from the logo: the logo holds about 6 s, then the title, where button 0
 * loads Main at round one with the round banner shown.
 */
using TMPro;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheLogoLeadsThroughTheTitleToRoundOne()
    {
        Play.Reset();
        Play.Load("Logo");
        Host.Run("5.9");
        Assert.Equal("Logo", SceneManager.activeScene);
        Host.Run("0.2");
        Assert.Equal("Title", SceneManager.activeScene);
        Host.Run("0.1 Joystick1Button0");
        Host.Run("1");
        Assert.Equal("Main", SceneManager.activeScene);
        Assert.Equal("ROUND 1", Play.Manager.roundText.GetComponent<TextMeshProUGUI>().text);
        Assert.True(Play.Manager.roundText.activeInHierarchy);
    }
}
