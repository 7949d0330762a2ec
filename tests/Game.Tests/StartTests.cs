using Characters;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scene 1 and the hero: create, sign in, restore, link Google Play, save.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void CreateHeroStoresItAndLoadsTheRoad()
        {
            using (var run = new GameRun())
            {
                run.NewHero("Arthur");
                Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
                Assert.Equal("Arthur", CharactersStorage.Instance.PlayerCharParams.Name);
            }
        }
    }
}
