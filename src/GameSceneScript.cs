/*
 * Sets up the play scene. It mirrors the scene texture to match the player's walking direction,
 * builds the player's character model and fades in. It also counts down the saved review counter,
 * fills all three element charges and schedules notifications.
 */
using ADS;
using AppMetricaStratum;
using AppSettings;
using Audio;
using Characters;
using Characters.Generator;
using Characters.Generator.Classes;
using Characters.Parameters;
using ClickerSystem;
using NotificationSystem;
using ResourcesLoader;
using UnityEngine;

public class GameSceneScript : MonoBehaviour
{
    public Transform UICanvas;
    public bool IsArena;

    public Transform GameSceneTexture;
    static Vector3 ForwardScale = new Vector3(1, 1, 1);
    static Vector3 BackScale = new Vector3(-1, 1, 1);

    public Vector3 CharScale = new Vector3(0.5f, 0.5f, 0.5f);

    private void Start()
    {
        // A direction of 1 gives the texture its normal scale and -1 mirrors it horizontally; any
        // other value leaves the scale untouched.
        if(GameSceneTexture != null)
        {
            if(CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
            {
                GameSceneTexture.localScale = ForwardScale;
            }
            else if(CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
            {
                GameSceneTexture.localScale = BackScale;
            }                
        }

        AddLocalCharacterModel(CharScale);

        FaderMain.Instance.StartFaderOut();

        // Review counts down by one per scene start and stops at 0.
        if(PlayerPrefsLoader.HasKey("Review") && PlayerPrefsLoader.GetInt("Review") > 0)
        {
            PlayerPrefsLoader.SetInt("Review", PlayerPrefsLoader.GetInt("Review") - 1);
        }

        // Sets Thunder, Fire and Blizzard charges to 1 at the start of each scene.
        ClickerSystemMain.ElementsCharge.Thunder =
        ClickerSystemMain.ElementsCharge.Fire =
        ClickerSystemMain.ElementsCharge.Blizzard = 1f;

        NotificationSystemMain.SetNotifications();
    }

    public static void AddLocalCharacterModel(Vector3 CharScale)
    {
        ParametersClass CharStats = CharactersStorage.Instance.PlayerCharParams;

        // Loads the prefab named by gender, in the form Player/<Gender>Player, keeps the instance
        // in CharactersStorage.LocalPlayerObject and scales it.
        GameObject PlayerToApear = Loader.Load("Player/" + CharStats.Gender.ToString() + "Player", typeof(GameObject)) as GameObject;
        CharactersStorage.Instance.LocalPlayerObject = Instantiate(PlayerToApear, PlayerToApear.transform.position, PlayerToApear.transform.rotation);
        CharactersStorage.Instance.LocalPlayerObject.transform.localScale = CharScale;

        // The generator must sit on the first child of the prefab root. It takes the saved
        // Character_Recipe, and the equipment in it is overwritten with the current equipment
        // before LoadRecipe, so the model shows what the player wears now rather than what the
        // recipe saved.
        GeneratorUpdater PlayerGenerator = CharactersStorage.Instance.LocalPlayerObject.transform.GetChild(0).GetComponent<GeneratorUpdater>();
        PlayerGenerator.Recipe = JsonUtility.FromJson<RecipeClass>(PlayerPrefsLoader.GetString("Character_Recipe"));
        PlayerGenerator.Recipe.Equipment.Armour = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour;
        PlayerGenerator.Recipe.Equipment.Gloves = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves;
        PlayerGenerator.Recipe.Equipment.Helmet = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet;
        PlayerGenerator.Recipe.Equipment.Shoes = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes;
        PlayerGenerator.Recipe.Equipment.Weapon = CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon;
        GeneratorMain.LoadRecipe(PlayerGenerator);
    }

    public void SoundAudio(string Sound)
    {
        AudioMain.PlaySound(Sound);
    }

    public void UIAudio(string Sound)
    {
        AudioMain.PlayUISound(Sound);
    }
}
