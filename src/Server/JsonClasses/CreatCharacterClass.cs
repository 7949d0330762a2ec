namespace Server.JsonClasses
{
    /// <summary>
    /// Body of the "createchar" request; GPlayConnect and GPlayID are set only for a signed-in
    /// Google Play user.
    /// </summary>
    public class CreatCharacterClass
    {
        public string Version = string.Empty;
        public bool GPlayConnect;
        public string GPlayID = string.Empty;
        public string Character_Name = string.Empty;
        public string Character_Gender = string.Empty;
        public string Character_Recipe = string.Empty;
    }
}
