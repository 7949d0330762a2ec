// Scene 4: the tower (TowerSceneScript, which starts the scene's tutorial).
namespace Player
{
    public static partial class Scenes
    {
        static partial void TowerScene()
        {
            TutorialAudio();
            Add<TowerSceneScript>("Tower");
        }
    }
}
