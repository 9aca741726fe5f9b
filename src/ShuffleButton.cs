/*
 * Holds the shuffle button mode kept in the save data (SaveData.shuffleButtonMode, as int).
 */
public class ShuffleButton
{
    public enum ButtonMode
    {
        Both,
    }
}
