/*
 * Personality traits, valued from 0 in the order declared.
 */
namespace Decked.Lib.Enums
{
    public enum Personalities
    {
        Chatty, Happy, Scared, Angry, Sarcastic, Bored, Energized, Arrogant
    }
}
